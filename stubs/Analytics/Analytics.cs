// Stand-in for UnityEngine.Analytics.Analytics: no service; events are accepted and dropped.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) => AnalyticsResult.Ok;
        public static AnalyticsResult FlushEvents() => AnalyticsResult.Ok;
    }
}
