// Stand-in for the Facebook SDK (Facebook.Unity): Init succeeds at once; app events are logged and
// kept in FB.LoggedEvents ("name key=value ...") for tests; nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static readonly List<string> LoggedEvents = new List<string>();

        public static bool IsInitialized { get; private set; }

        public static void Init(Action onInitComplete, Action<bool> onHideUnity)
        {
            IsInitialized = true;
            Debug.Log("FB: initialized");
            onInitComplete();
        }

        public static void ActivateApp()
        {
            LogAppEvent("fb_mobile_activate_app");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string line = logEvent + (valueToSum.HasValue ? " _valueToSum=" + valueToSum.Value : string.Empty);
            if (parameters != null)
            {
                line += string.Concat(parameters.Select(p => " " + p.Key + "=" + p.Value));
            }
            LoggedEvents.Add(line);
            Debug.Log("FB: " + line);
        }
    }
}
