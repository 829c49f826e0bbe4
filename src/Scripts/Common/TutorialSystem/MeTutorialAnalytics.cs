/*
 * Records the player's path through tutorial steps as a comma-separated string and reports it over
 * HTTP every 5 seconds. InitAndStart restores the saved path and stopped flag from PlayerPrefs,
 * sets the HTTPRequest statics, and loads or creates a persistent device id. Unless the stopped
 * flag is set, it then starts the repeating SendData. SendData sends only when the path differs
 * from the last one a response acknowledged. After TutorialComplete the repeat is cancelled at the
 * next send, or as soon as nothing new is left to send.
 */
using Scripts.Core.PHPServer;
using System;
using System.Collections.Generic;
using UnityEngine;
using Scripts.Common.Helpers;

namespace Scripts.Common.TutorialSystem
{
    public class MeTutorialAnalytics : MonoBehaviour, IMeTutorialAnalytics
    {
        [SerializeField]
        private string urlApi;

        [SerializeField]
        private string secretKey;

        [SerializeField]
        private string userId;

        [SerializeField]
        private string platform;

        [SerializeField]
        private string buildVersion;

        [SerializeField]
        private string lang;

        [SerializeField]
        private string tutorialPath;

        private HTTPRequest req;

        private bool stopped = false;

        private bool lastSendAfterFinish = false;

        /// <summary>
        /// Steps are joined integers, so this value never equals a real path; the first tick
        /// therefore sends even an empty path.
        /// </summary>
        private string prevSendedTutorialPath = "XXX";

        /// <summary>
        /// The path of the request in flight, which its response marks as sent.
        /// </summary>
        private string sendingTutorialPath;

        public void InitAndStart(string _platform, string _buildVersion, string _lang)
        {
            this.tutorialPath = PlayerPrefs.GetString("MeTutorialAnalytics_CurrentPath");
            // A missing key reads as 0, so on a first run the flag is not stopped.
            this.stopped = PlayerPrefs.GetInt("MeTutorialAnalytics_Stopped") == 0 ? false : true;
            HTTPRequest.urlApi = this.urlApi;
            HTTPRequest.secretKey = this.secretKey;
            HTTPRequest.version = "1.0";
            HTTPRequest.apiVer = "1";
            // The HTTPRequest component must sit on this same GameObject.
            this.req = base.GetComponent<HTTPRequest>();

            if (PlayerPrefs.HasKey("MeTutorialAnalytics_Udid"))
            {
                this.userId = PlayerPrefs.GetString("MeTutorialAnalytics_Udid");
            }
            else
            {
                // The id is stored at once, so later runs report as the same user.
                this.userId = CommonHelper.CreateUdid();
                PlayerPrefs.SetString("MeTutorialAnalytics_Udid", this.userId);
            }

            this.platform = _platform;
            this.buildVersion = _buildVersion;
            this.lang = _lang;

            if (!this.stopped)
            {
                InvokeRepeating("SendData", 5f, 5f);
            }
        }

        public void AddTutorialStep(int step)
        {
            // RemoveEmptyEntries lets an empty path split into an empty list, so the first step 5
            // gives "5" rather than ",5".
            var trimedArr = this.tutorialPath.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var trimList = new List<String>(trimedArr);
            int findIndex = -1;

            for (var i = 0; i < trimList.Count; i++)
            {
                if (trimList[i] == step.ToString())
                {
                    findIndex = i;
                    break;
                }
            }

            if (findIndex != -1)
            {
                // Going back to a step already seen cuts the path back to it: for "1,2,3,4" and
                // step 2, the list becomes "1" and then "1,2".
                trimList.RemoveRange(findIndex, (trimList.Count - findIndex));
            }
            trimList.Add(step.ToString());
            this.tutorialPath = string.Join(",", trimList.ToArray());
        }

        public void TutorialComplete()
        {
            // Does not cancel the timer itself. The next SendData does that, after one last send
            // if the path changed. The stored flag keeps InitAndStart from starting the timer on
            // later runs.
            this.lastSendAfterFinish = true;
            PlayerPrefs.SetInt("MeTutorialAnalytics_Stopped", 1);
        }

        private void SendData()
        {
            if (this.prevSendedTutorialPath == this.tutorialPath)
            {
                // After completion, an acknowledged path needs no further send.
                if (this.lastSendAfterFinish)
                {
                    this.CancelInvoke("SendData");
                }
                return;
            }
            // Saved before sending, so a restart resumes the path even if no response ever
            // arrives.
            PlayerPrefs.SetString("MeTutorialAnalytics_CurrentPath", this.tutorialPath);
            var parameters = new Dictionary<string, string>();
            parameters.Add("user_id", string.Empty + this.userId);
            parameters.Add("platform", string.Empty + this.platform);
            parameters.Add("bundle_version", string.Empty + this.buildVersion);
            parameters.Add("lang", string.Empty + this.lang);
            // An empty path omits the tutorial_path parameter instead of sending an empty value.
            if (this.tutorialPath != string.Empty)
            {
                parameters.Add("tutorial_path", this.tutorialPath);
            }
            this.sendingTutorialPath = this.tutorialPath;
            this.req.Request("setMyTutorial", parameters, new Action<string>(this.OnResponse));

            // After completion, the request just made is the final one; its response is not waited
            // for.
            if (this.lastSendAfterFinish)
            {
                this.CancelInvoke("SendData");
            }
        }

        private void OnResponse(string resp)
        {
            // If steps were added while the request was in flight, tutorialPath still differs from
            // this value and goes out on the next tick.
            this.prevSendedTutorialPath = this.sendingTutorialPath;
        }
    }
}
