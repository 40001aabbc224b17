/*
 * Reports a finished level to Unity Analytics, then resets the total timer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

namespace Utils
{
    internal class UnityAnalyticsHelper
    {
        public static void LevelComplete()
        {
            // Super users send nothing, and their timer is not reset.
            if (TestHelper.IsSuperUser) return;
            // The id is the world key plus the next chest number, e.g. 'forest' with numChest 2
            // gives 'forest_3'. It is sent as level_end data and also as an event of its own name.
            var id = string.Format("{0}_{1}", Singleton<AppManager>.I.currentLevelData.worldNameKey,
                Singleton<LevelManager>.I.numChest + 1);
            Analytics.CustomEvent("level_end", new Dictionary<string, object>
            {
                {"level_id", id},
                {"time_elapsed", Singleton<Timer>.I.totalTime}
            });

            Debug.Log(Analytics.CustomEvent(id, new Dictionary<string, object>
            {
                {"time_elapsed", Singleton<Timer>.I.totalTime}
            }));
            Debug.Log(Analytics.FlushEvents());

            Singleton<Timer>.I.totalTime = 0;
        }
    }
}
