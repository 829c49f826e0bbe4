/*
 * Starts the Facebook SDK once and reports app activation, and offers a static helper for logging
 * analytics events. If the SDK is not yet running, Awake initializes it and InitCallback logs the
 * activation when initialization finishes. If it is already running, Awake logs the activation
 * straight away.
 */
using UnityEngine;
using Facebook.Unity;
using System.Collections.Generic;

namespace Scripts.Common
{
    public class FacebookWrapper : MonoBehaviour
    {
        private void Awake()
        {
            if (!FB.IsInitialized)
            {
                // Initialize the Facebook SDK
                FB.Init(InitCallback, OnHideUnity);
            }
            else
            {
                // Already initialized, signal an app activation App Event
                FB.ActivateApp();
            }
        }

        static public void SendEvent(string evName, string prmName = "", int evSuccessValue = -1)
        {
            // A parameter name with no value is folded into the event name, so SendEvent("Level",
            // "Win") logs "Level:Win". SendEvent("Level", "Win", 3) logs "Level" with Win = 3, and
            // SendEvent("Level") logs "Level" with no parameters.
            if (prmName != string.Empty && evSuccessValue == -1)
            {
                FB.LogAppEvent(evName + ":" + prmName);
            }
            else
            {
                var parameters = new Dictionary<string, object>();
                if (prmName != string.Empty)
                {
                    parameters[prmName] = evSuccessValue;
                }
                FB.LogAppEvent(evName, parameters: parameters);
            }
        }

        private void InitCallback()
        {
            if (FB.IsInitialized)
            {
                // Signal an app activation App Event
                FB.ActivateApp();
            }
            else
            {
                Debug.Log("Failed to Initialize the Facebook SDK");
            }
        }

        private void OnHideUnity(bool isGameShown)
        {
        }

    }
}
