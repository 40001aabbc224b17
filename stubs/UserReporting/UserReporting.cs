// Stand-in for Unity's user reporting package (Unity.Cloud.UserReporting, .Client, .Plugin):
// events are printed to standard error; no report is sent anywhere.
using System;
using Unity.Cloud.UserReporting.Client;

namespace Unity.Cloud.UserReporting
{
    public enum UserReportEventLevel
    {
        Warning,
        Error
    }
}

namespace Unity.Cloud.UserReporting.Client
{
    /// <summary>Settings of a client; the game only declares one.</summary>
    public class UserReportingClientConfiguration
    {
    }

    public class UserReportingClient
    {
        public void LogEvent(UserReportEventLevel level, string message) => Console.Error.WriteLine($"[user report {level}] {message}");
    }
}

namespace Unity.Cloud.UserReporting.Plugin
{
    public static class UnityUserReporting
    {
        public static UserReportingClient CurrentClient { get; } = new UserReportingClient();
    }
}
