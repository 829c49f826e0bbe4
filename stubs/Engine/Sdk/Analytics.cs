// Stand-in for UnityEngine.Analytics (Unity Analytics): events are logged and kept in
// Analytics.LoggedEvents ("name key=value ...") for tests; nothing is sent. Also the namespace
// UnityEngine.Scripting, which the payload classes import.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static readonly List<string> LoggedEvents = new List<string>();

        public static void CustomEvent(string customEventName)
        {
            CustomEvent(customEventName, new Dictionary<string, object>());
        }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string line = customEventName + string.Concat(eventData.Select(p => " " + p.Key + "=" + p.Value));
            LoggedEvents.Add(line);
            Debug.Log("Analytics: " + line);
        }
    }

    // The standard tutorial events, sent as the custom events Unity names them.
    public static class AnalyticsEvent
    {
        public static void TutorialStart()
        {
            Analytics.CustomEvent("tutorial_start");
        }

        public static void TutorialStep(int stepIndex)
        {
            Analytics.CustomEvent("tutorial_step", new Dictionary<string, object> { { "step_index", stepIndex } });
        }

        public static void TutorialComplete()
        {
            Analytics.CustomEvent("tutorial_complete");
        }
    }
}

namespace UnityEngine.Scripting
{
    public class PreserveAttribute : Attribute
    {
    }
}
