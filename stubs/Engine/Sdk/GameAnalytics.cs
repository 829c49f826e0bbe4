// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): events are logged and kept in
// GameAnalytics.LoggedEvents ("Initialize", "design:<id>", "progression:<status>:<id>") for tests.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    /// <summary>
    /// The SDK's enum also has Undefined and Fail, so Start and Complete have other numeric values
    /// there.
    /// </summary>
    public enum GAProgressionStatus
    {
        Start,
        Complete
    }

    public static class GameAnalytics
    {
        public static readonly List<string> LoggedEvents = new List<string>();

        public static void Initialize()
        {
            Record("Initialize");
        }

        public static void NewDesignEvent(string eventName)
        {
            Record("design:" + eventName);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Record("progression:" + progressionStatus + ":" + progression01);
        }

        private static void Record(string line)
        {
            LoggedEvents.Add(line);
            Debug.Log("GameAnalytics: " + line);
        }
    }
}
