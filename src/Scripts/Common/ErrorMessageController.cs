/*
 * Shows an error popup for server errors and failed connections. In Start it registers as the meta
 * server's handler for server-error responses and listens for connection results. A failed
 * connection's message is remembered, and a once-per-second check reopens the popup while that
 * message is set. The static instance lets ShowError raise the same popup from anywhere, and
 * OnDestroy undoes every registration.
 */
using UnityEngine;
using UnityEngine.Scripting;
using System;
using Core.Game.Network.Arena;
using Adic;
using Core.Game.Network;
using Core.Game.Network.Arena.Handlers;
using Core.Game.Network.Meta.Handlers;
using Core.Game.Network.Meta;
using Core.Game.Network.Common;
using Scripts.Scenes.Battle;
using Scripts.Scenes.Battle.Views;
using Scripts.Common.Helpers;
using Core.Game.Network.Meta.Requests;
using Scripts.Scenes;
using UnityEngine.UI;
using Scripts.Common.Data;
using Scripts.Scenes.Battle.States;

namespace Scripts.Common
{
    public class ErrorMessageController : MonoBehaviour, global::Core.Game.Network.Handlers.IHandler
    {
        private static ErrorMessageController _instance = null;

        [Inject("MetaServer")]
        private INetworkManager metaServer;

        [SerializeField]
        private GameObject visualRoot;

        [SerializeField]
        private Text errorText;

        private string _errorText = string.Empty;

        /// <summary>
        /// Does nothing before Start has run or after OnDestroy, because _instance is set only in
        /// between.
        /// </summary>
        public static void ShowError(string err)
        {
            if (_instance != null)
            {
                ServerErrorPayload payload = new ServerErrorPayload();
                payload.message = err;
                _instance.Handle(string.Empty, 0, payload);
            }
        }

        public void Handle(string session, long timestamp, INetworkPayload payload)
        {
            visualRoot.SetActive(true);
            // The cast throws InvalidCastException if any payload other than ServerErrorPayload
            // reaches this handler.
            ServerErrorPayload spayload = (ServerErrorPayload)payload;
            errorText.text = spayload.message;
        }

        public Type GetPayloadType()
        {
            return typeof(ServerErrorPayload);
        }
        
        private void Start()
        {
            // Injection must come first: metaServer is filled here and used on the next lines.
            this.Inject();

            _instance = this;

            metaServer.OnConnectHandler += MetaServer_OnConnectHandler;

            metaServer.ResponseHandler.AddResponseHandler(Constants.HANDLER_NAME_SERVER_ERROR, this);

            visualRoot.SetActive(false);

            InvokeRepeating("TestByError", 1.0f, 1.0f);
        }

        private void TestByError()
        {
            // Once a connection error has been recorded, the popup comes back within a second of
            // being hidden, since nothing in this class clears _errorText.
            if( _errorText != string.Empty && visualRoot.active == false )
            {
                ServerErrorPayload payload = new ServerErrorPayload();
                payload.message = _errorText;
                Handle(string.Empty, 0, payload);
            }
        }

        private void MetaServer_OnConnectHandler(bool success, string err)
        {
            if (!success)
            {
                // A later successful connection leaves the stored message unchanged.
                _errorText = err;
            }
        }


        private void OnDestroy()
        {
            // Unregistering keeps the network manager from calling back into a destroyed
            // component.
            _instance = null;
            metaServer.OnConnectHandler -= MetaServer_OnConnectHandler;
            metaServer.ResponseHandler.RemoveResponseHandler(Constants.HANDLER_NAME_SERVER_ERROR, this);
        }
    }
}
