/*
 * Signs the client in to two network managers, a meta server and an arena server, through a chain
 * of response callbacks. Init connects to the meta server. On connect it signs in, stores the
 * returned session, loads setup data and then the player profile into gameData, and finally
 * requests the current arena and raises OnInitHandler with it. ConnectToArena follows its own
 * chain. It connects to the arena server, signs in with ArenaToken, stores the session, requests
 * arena info and raises OnConnectToArenaHandler. Within this class only Init calls Inject, so
 * ConnectToArena relies on Init having run first.
 */
using System;
using System.Collections.Generic;
using Scripts.Common.Data;
using Core.Game.Network;
using Core.Game.Network.Arena.Requests;
using Core.Game.Network.Common;
using Core.Game.Network.Meta.Requests;
using Core.Game.Network.Meta.Handlers;
using Core.Game.Network.Arena.Handlers;
using Adic;
using UnityEngine;

namespace Scripts.Common
{
    public class ServerConnectionWrapper : MonoBehaviour, IServerConnectionWrapper
    {
        [InjectAttribute("MetaServer")]
        private INetworkManager metaServer;

        [InjectAttribute("ArenaServer")]
        private INetworkManager arenaServer;

        [Adic.Inject]
        private IGameData gameData;

        [SerializeField]
        private string platform;

        /// <summary>
        /// Both events start with an empty handler, so they are never null and can be raised
        /// without a check even when nobody has subscribed.
        /// </summary>
        public event Action<bool, string, GetCurrentArenaResponsePayload> OnInitHandler = (a, b, c) =>
        {
        };

        public event Action<string, GetArenaInfoResponsePayload> OnConnectToArenaHandler = (a, b) =>
        {
        };

        private Dictionary<string, object> platformData = new Dictionary<string, object>();

        private string userId = string.Empty;

        public string ArenaToken
        {
            get;
            set;
        }

        public void Init(string userId)
        {
            // Fills the injected server and gameData fields; this must happen before any of them
            // is touched below.
            this.Inject();
            this.userId = userId;
            // Subscribing before Connect means a connect result reported during the call is still
            // handled.
            this.metaServer.OnConnectHandler += MetaServer_OnConnectHandler;
            this.metaServer.Connect();
        }

        public void ConnectToArena(string token)
        {
            this.arenaServer.OnConnectHandler += OnArenaServerOnOnConnectHandler;
            this.ArenaToken = token;
            this.arenaServer.Connect();
        }

        private void OnArenaServerOnOnConnectHandler(bool status, string message)
        {
            // The handler removes itself on its first call, so a later connect event does not send
            // another sign-in unless ConnectToArena subscribes again.
            this.arenaServer.OnConnectHandler -= OnArenaServerOnOnConnectHandler;
            this.arenaServer.Send<ArenaSignInRequestPayload, SignInResponsePayload>(
                new ArenaSignInRequest() {Token = this.ArenaToken}, this.OnArenaSignInResponse);
        }

        private void OnArenaSignInResponse(string session, long millis, SignInResponsePayload payload)
        {
            Debug.Log("Arena session id: " + payload.sessionId);
            // The session is set before the info request is sent, so that request goes out with
            // the new session already in place.
            this.arenaServer.Session = payload.sessionId;

            this.arenaServer.Send<EmptyRequestPayload, GetArenaInfoResponsePayload>(new GetArenaInfoRequest(),
                this.OnGetArenaInfoHandler);
        }

        private void OnGetArenaInfoHandler(string session, long timestamp, GetArenaInfoResponsePayload payload)
        {
            this.OnConnectToArenaHandler(session, payload);
        }

        private void MetaServer_OnConnectHandler(bool success, string error)
        {
            // Unsubscribes on the first result, whether it succeeded or failed, so each Init waits
            // for exactly one connect outcome.
            this.metaServer.OnConnectHandler -= MetaServer_OnConnectHandler;
            if (!success)
            {
                // On failure the chain stops here and no session, setup data or profile is loaded;
                // the message is prefixed to show which server failed.
                this.OnInitHandler(false, "MetaServer: " + error, null);
                return;
            }

            this.metaServer.Send<MetaSignInRequestPayload, SignInResponsePayload>(
                new MetaSignInRequest() {Platform = platform, PlatformUserId = userId, PlatformData = platformData},
                this.OnSignInResponse);
        }

        private void OnSignInResponse(string session, long millis, SignInResponsePayload payload)
        {
            Debug.Log("Setting meta session: " + payload.sessionId);
            this.metaServer.Session = payload.sessionId;

            this.metaServer.Send<EmptyRequestPayload, GetSetupDataResponsePayload>(new GetSetupDataRequest(),
                this.OnSetupDataResponse);
        }

        private void OnSetupDataResponse(string session, long millis, GetSetupDataResponsePayload payload)
        {
            Debug.Log("Get setup data: " + payload);
            // Setup data is applied before the profile is requested, so SetupInventory below
            // always runs after SetupMainDictionary.
            this.gameData.SetupMainDictionary(payload);

            this.metaServer.Send<EmptyRequestPayload, GetPlayerProfileResponsePayload>(
                new GetPlayerProfileRequest(),
                this.OnGetPlayerProfileResponse);
        }

        private void OnGetPlayerProfileResponse(string session, long millis, GetPlayerProfileResponsePayload payload)
        {
            Debug.Log("Get player profile response: " + payload);
            gameData.SetupInventory(payload);
            this.metaServer.Send<EmptyRequestPayload, GetCurrentArenaResponsePayload>(new GetCurrentArenaRequest(),
                this.OnGetCurArenaResponse);
        }

        public void OnGetCurArenaResponse(string session, long millis, GetCurrentArenaResponsePayload payload)
        {
            // The last step of the Init chain; success is reported with an empty message.
            this.OnInitHandler(true, string.Empty, payload);
        }
    }
}
