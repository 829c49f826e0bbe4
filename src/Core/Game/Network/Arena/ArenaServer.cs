/*
 * Keeps one arena connection as a Unity component. Connect wires up the TCP client's callbacks.
 * Send writes a MessagePack request and can park a typed one-shot callback under the request id.
 * Incoming frames arrive on the client's receive path, are queued under a lock, and are handled in
 * Update on the main thread. HandleMessage reads an id, name and timestamp header, then hands the
 * rest of the reader to that id's callback, or else to the handlers registered for that name.
 * Disconnect clears queued frames, the session and caller subscriptions before closing the client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.Game.Network.Clients;
using Core.Game.Network.Common;
using Core.Game.Network.Handlers;
using Core.Game.Network.Arena.Handlers;
using GameDevWare.Serialization;
using GameDevWare.Serialization.MessagePack;
using UnityEngine;

namespace Core.Game.Network.Arena
{
    public class ArenaServer : MonoBehaviour, INetworkManager
    {
        public bool ShowLogs;
        [SerializeField] private string address;
        public string Address => address;
        [SerializeField] private int port;
        public int Port => port;
        public string Session { get; set; }

        /// <summary>
        /// OnReceived fills this from the receive path and Update drains it, and Enqueue, Dequeue
        /// and Clear all take _lock.
        /// </summary>
        private readonly Queue<byte[]> _messageQueue = new Queue<byte[]>();
        private readonly INetworkClient _gameAppClient = new TcpNetClient();

        public event Action<bool, string> OnConnectHandler;
        public event Action<string> OnErrorHandler = s => { };
        /// <summary>
        /// When nothing is assigned in the Inspector, initHandlers adds one to the same GameObject.
        /// </summary>
        [SerializeField] private ResponseHandler responseHandler;

        public int MaxPingIntervalSeconds = 20;
        public int PingIntervalSeconds = 5;
        /// <summary>
        /// OnOpened sets this and OnClosed or Disconnect clears it, and Disconnect returns at once
        /// while it is false.
        /// </summary>
        [SerializeField] private bool _connectionOpened;
        public bool ConnectionOpened => _connectionOpened;
        public IResponseHandler ResponseHandler => responseHandler;

        /// <summary>
        /// Holds one-shot response callbacks keyed by request id. Each Connect rebuilds it empty,
        /// so callbacks left over from an earlier connection are dropped.
        /// </summary>
        private Dictionary<int, Action<string, long, object>> _callbackHandlers;

        private readonly object _lock = new object();
        
        private void Update()
        {
            var lastFrameTime = Time.deltaTime;
            while (_messageQueue.Count > 0 && Time.deltaTime - lastFrameTime < lastFrameTime)
            {
                // Each dequeue takes the lock because OnReceived enqueues from the client's
                // receive callback.
                lock (_lock)
                {
                    HandleMessage(_messageQueue.Dequeue());
                }
            }
        }

        public void Connect()
        {
            // Must run before the client connects, because HandleMessage looks up
            // _callbackHandlers for any frame that arrives once the socket opens.
            initHandlers();
            // The client removes a handler before adding it, so calling Connect again does not
            // double these subscriptions.
            _gameAppClient.OnClosed(OnClosed);
            _gameAppClient.OnOpened(OnOpened);
            _gameAppClient.OnReceived(OnReceived);

            _gameAppClient.Connect(address, port);
        }

        public void Disconnect()
        {
            if (!_connectionOpened)
                return;

            _connectionOpened = false;
            // Caller subscriptions are swapped for empty handlers, so nothing the caller attached
            // fires after this point.
            OnConnectHandler = (a, b) => { };
            OnErrorHandler = (a) => { }; 
            responseHandler.Clear();
            lock (_lock)
            {
                _messageQueue.Clear();
            }
            Session = null;

            _gameAppClient.Close();
            _gameAppClient.OnClosed(null);
            _gameAppClient.OnOpened(null);
            _gameAppClient.OnReceived(null);
        }

        public void Send<TRq, TRs>(NetworkRequest<TRq> request, Action<string, long, TRs> callback)
            where TRq : INetworkPayload
            where TRs : INetworkPayload
        {
            // Replaces any callback already stored for this id, so sending the same request object
            // twice keeps only the latest callback.
            _callbackHandlers[request.id] = (session, time, o) =>
            {
                var reader = (MsgPackReader) o;
                // Builds the Action type that matches the callback's parameter list and takes its
                // third type argument, the declared payload type, as the type to read. For
                // Action<string, long, SignInResponsePayload> that is SignInResponsePayload.
                var type = System.Linq.Expressions.Expression.GetActionType(callback.Method.GetParameters().Select(p => p.ParameterType).ToArray())
                    .GetGenericArguments()[2];
                // The reader is already past the header fields, so what remains is the payload.
                var payload = (TRs) reader.ReadValue(type);
                if (ShowLogs)
                {
                    Debug.Log($"ArenaServer << res: type: {type}, session: {session}\r\n payload: {payload}");
                }

                callback.Invoke(session, time, payload);
            };
            Send(request);
        }

        public void Send<T>(NetworkRequest<T> request) where T : INetworkPayload
        {
            if (ShowLogs)
            {
                Debug.Log($"ArenaServer >> req: {request}\r\n payload: {request.GetPayload()}");
            }

            using (var ms = new MemoryStream())
            {
                // Writes the request id, the Session string (null until something sets it), the
                // request name, then the payload as its declared type; BaseNetClient adds the
                // 4-byte length prefix on send.
                var writer = new MsgPackWriter(ms, new SerializationContext());
                writer.Write(request.id);
                writer.Write(Session);
                writer.Write(request.Name);
                writer.WriteValue(request.GetPayload(), request.GetPayloadType());

                Send(ms.ToArray());
            }
        }

        private void initHandlers()
        {
            _callbackHandlers = new Dictionary<int, Action<string, long, object>>();
            if (responseHandler == null)
            {
                responseHandler = gameObject.AddComponent<ResponseHandler>();
            }

            // A frame whose name has no registered handler and whose id has no pending callback
            // ends in the warning in HandleMessage.
            responseHandler.AddResponseHandler("getArenaInfoResponse", new GetArenaInfoResponseHandler());
        }

        private void Send(byte[] message)
        {
            _gameAppClient.Send(message);
        }

        /// <summary>
        /// The client raises this both on a close and on a failed connect, so listeners see Closed
        /// in either case.
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
        {
            _connectionOpened = false;
            global::Game.Events.EventManager.SendEvent(
                new global::Game.Events.NetworkGameServerStateChangedEvent
                {
                    State = global::Game.Events.NetworkState.Closed
                });
        }

        private void OnOpened(object sender, EventArgs e)
        {
            _connectionOpened = true;
            // Invoked directly, so a handler has to be subscribed before the connection opens.
            OnConnectHandler(true, "Connected");
            global::Game.Events.EventManager.SendEvent(
                new global::Game.Events.NetworkGameServerStateChangedEvent
                {
                    State = global::Game.Events.NetworkState.Connected
                });
        }

        /// <summary>
        /// Runs from the client's receive callback rather than Unity's main thread, so the frame is
        /// only queued here, and parsing and dispatch wait for Update.
        /// </summary>
        private void OnReceived(object sender, BytesEventArgs message)
        {
            if (ShowLogs)
            {
                Debug.Log($"ArenaServer << Packet received with {message.Message.Length} bytes");
            }

            lock (_lock)
            {
                _messageQueue.Enqueue(message.Message);
            }
        }

        private void HandleMessage(byte[] message)
        {
            using (var ms = new MemoryStream(message))
            {
                // Responses start with an int id, a name string and an int64 timestamp before the
                // payload. The session passed on is the one held locally, not a value read from
                // the frame.
                var reader = new MsgPackReader(ms, new SerializationContext(), endianness: Endianness.BigEndian);
                var messageId = reader.ReadInt32();
                var name = reader.ReadString();
                var timestamp = reader.ReadInt64();
                var session = Session;
                List<IHandler> handlers = null;
                Action<string, long, object> onResponse;
                // A pending callback for the id wins over named handlers and is removed after it
                // runs, so a repeat of that id falls through to the name lookup.
                if (_callbackHandlers.TryGetValue(messageId, out onResponse))
                {
                    onResponse(session, timestamp, reader);
                    _callbackHandlers.Remove(messageId);
                }
                else if (responseHandler.ResponseHandlersTryGetValue(name, out handlers))
                {
                    responseHandler.SendPayloadToAll(reader, session, timestamp, handlers);
                }
                else
                {
                    Debug.LogWarning("Can not find handler with name: " + name);
                }
            }
        }
    }
}
