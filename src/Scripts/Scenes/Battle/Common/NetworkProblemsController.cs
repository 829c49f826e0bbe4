/*
 * Tracks how long it has been since the last arena tick, shows ping and FPS, and rebuilds the
 * connection when ticks stop. Handle is registered for "tickResponse"; it records the timestamp
 * and resets the lag timer. FixedUpdate grows that timer and escalates: after 3 s a popup replaces
 * the game field, after 12 s the component disables itself and starts recovery, and a fresh tick
 * hides the popup again. Recovery disconnects both servers and reinitialises the connection
 * wrapper. It then either loads the lobby or reconnects to the arena and reloads the battle scene.
 */
using Scripts.Common.Helpers;
using UnityEngine;
using Adic;
using Scripts.Common.Data;
using Scripts.Common;
using System;
using UnityEngine.UI;
using Core.Game.Network;
using Core.Game.Network.Meta.Handlers;
using Core.Game.Network.Arena.Handlers;
using System.Collections;
using UnityEngine.SceneManagement;

namespace Scripts.Scenes.Battle.Common
{
    public class NetworkProblemsController : MonoBehaviour, global::Core.Game.Network.Handlers.IHandler
    {
        [Inject("ArenaServer")]
        private INetworkManager arenaServer;

        [Inject("MetaServer")]
        private INetworkManager metaServer;

        [Inject]
        private IGameData gameData;

        [Inject]
        private IPlayerData playerData;

        [Inject]
        private IServerConnectionWrapper serverConnectionWrapper;



        [SerializeField]
        private GameObject networkProblemsPopup;

        [SerializeField]
        private GameObject gameFieldObject;

   

        [SerializeField]
        private Text pingValue;


        [SerializeField]
        private Text fpsValueText;

        /// <summary>
        /// Seconds without a tick before the popup shows; four times this (12 s) starts recovery.
        /// </summary>
        private const float MAX_LAG_TIME = 3;

        /// <summary>
        /// Stays 0 until the first tick arrives, which keeps the lag checks off until then.
        /// </summary>
        private long timestamp;
        private float timer;

        /// <summary>
        /// Running average of tick gaps in seconds, shown as ping.
        /// </summary>
        private float lastLatencyMiddleValue;


        private float latencyUpdateTimer = 0;


        private int fpsValue = 0;

        private int fpsCounter = 0;

        private float fpsTimer = 0;


        void LateUpdate()
        {
            fpsCounter++;
            fpsTimer += Time.deltaTime;
            if (fpsTimer > 1.0f)
            {
                // Subtracting rather than zeroing keeps the leftover fraction, so each reading
                // covers one second of frames.
                fpsTimer -= 1.0f;
                fpsValue = fpsCounter;
                fpsCounter = 0;
                fpsValueText.text = "FPS: " + fpsValue;

            }
        }


        void FixedUpdate()
        {

            if (this.timestamp == 0)
            {
                return;
            }

            // Once the popup is up, this branch no longer matches, so the else-if below can reach
            // the 12 s threshold.
            if (this.timer > MAX_LAG_TIME && !this.networkProblemsPopup.activeSelf)
            {
                this.networkProblemsPopup.SetActive(true);
                this.gameFieldObject.SetActive(false);
                this.pingValue.gameObject.SetActive(false);
            }
            else if (this.timer > MAX_LAG_TIME * 4)
            {
                // Disabling stops FixedUpdate from starting the coroutine again; the coroutine
                // itself keeps running on a disabled component.
                this.enabled = false;
                this.StartCoroutine(this.StartRecoveryProcess());
            }
            else if (this.timer == 0 && this.networkProblemsPopup.activeSelf)
            {
                // Reached only when Handle has reset the timer since the last step, meaning ticks
                // have resumed.
                this.networkProblemsPopup.SetActive(false);
                this.gameFieldObject.SetActive(true);
                this.pingValue.gameObject.SetActive(true);
            }

            this.latencyUpdateTimer += Time.deltaTime;
            if (this.latencyUpdateTimer > 0.5f)
            {
                // Seconds are shown as whole milliseconds: an average of 0.4 gives "Ping: 400MS".
                this.pingValue.text = string.Format("Ping: {0}MS", (int)(this.lastLatencyMiddleValue * 1000));
                this.latencyUpdateTimer -= 0.5f;
            }

            // Inside FixedUpdate, Time.deltaTime is the fixed step, so the timer advances in
            // physics-step increments.
            this.timer += Time.deltaTime;
        }

        private IEnumerator StartRecoveryProcess()
        {
            // Set first, so that OnDestroy, which runs when a new scene loads, skips a second
            // arena disconnect.
            this.restoringNow = true;
            yield return new WaitForSeconds(0.3f);
            this.arenaServer.Disconnect();
            this.metaServer.Disconnect();
            yield return new WaitForSeconds(1f);
            this.serverConnectionWrapper.OnInitHandler += this.OnServerInitHandler;

            this.serverConnectionWrapper.Init(CommonHelper.GetUserId());
        }

        private void OnServerInitHandler(bool success, string error, GetCurrentArenaResponsePayload payload)
        {
            // Each callback unsubscribes itself first, so a later init or connect does not call it
            // again.
            this.serverConnectionWrapper.OnInitHandler -= this.OnServerInitHandler;
            // A failed connect comes with a null payload; ErrorMessageController shows its popup.
            if (!success)
                return;
            if (payload.status == Constants.ARENA_STATUS_NOT_ACTIVE)
            {
                SceneManager.LoadSceneAsync("lobby");
            }
            else
            {
                this.serverConnectionWrapper.OnConnectToArenaHandler += this.OnConnectToArenaHandler;
                this.serverConnectionWrapper.ConnectToArena(payload.token);
            }
        }

        private void OnConnectToArenaHandler(string session, GetArenaInfoResponsePayload payload)
        {
            this.serverConnectionWrapper.OnConnectToArenaHandler -= this.OnConnectToArenaHandler;
            this.playerData.SetupArena(session, payload, this.gameData);
            SceneManager.LoadScene("battle");
        }


        public System.Type GetPayloadType()
        {
            return typeof(TickResponsePayload);
        }

        public void Handle(string session, long timestamp, global::Core.Game.Network.Common.INetworkPayload payload)
        {
            this.timestamp = timestamp;
            // Each gap is averaged with the previous value: 0.2 followed by a 0.6 s gap gives 0.4.
            this.lastLatencyMiddleValue = (this.lastLatencyMiddleValue + this.timer) / 2.0f;
            this.timer = 0;
        }

        void Start()
        {
            MonoInjectionExtension.Inject(this);
            this.networkProblemsPopup.SetActive(false);
            this.arenaServer.ResponseHandler.AddResponseHandler("tickResponse", this);
        }


        bool restoringNow = false;


        private void OnDestroy()
        {

            this.arenaServer.ResponseHandler.RemoveResponseHandler("tickResponse", this);
            if (! this.restoringNow)
            {
                this.arenaServer.Disconnect();
            }


        }


    }
}
