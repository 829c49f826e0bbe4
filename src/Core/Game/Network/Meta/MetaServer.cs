/*
 * Keeps one TCP connection to the meta server, sends MessagePack-encoded requests and routes each
 * reply either to a per-request callback or to named handlers in a ResponseHandler. Send stores
 * the optional callback under the request id and then writes id, session, name and payload as one
 * message. Replies arrive in OnReceived, possibly off the main thread, and wait in a locked queue
 * until Update drains them into HandleMessage. Update also starts a ping coroutine while the
 * connection is open and stops it once closed. Connect must run before any Send, because it
 * creates the callback dictionary that Send and HandleMessage use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using Core.Game.Network;
using Core.Game.Network.Clients;
using Core.Game.Network.Common;
using Core.Game.Network.Handlers;
using Core.Game.Network.Meta.Requests;
using GameDevWare.Serialization;
using GameDevWare.Serialization.MessagePack;
using Core.Game.Network.Meta.Handlers;
using Game.Events;
using Game.Managers;
using UnityEngine;
using Game.Utils;
using Scripts.Core.Helpers;

namespace Core.Game.Network.Meta
{
	public class MetaServer : MonoBehaviour, INetworkManager
	{
		public event Action<bool,string> OnConnectHandler;
		public event Action OnNeedReconnectHandler = () => {};
		public bool ShowLogs;
		[SerializeField] private string address;
		[SerializeField] private int port;
		
        public int MaxPingIntervalSeconds = 20;
        public int PingIntervalSeconds = 5;
		
		/// <summary>
		/// Set only by OnOpened, OnClosed and Disconnect; Update reads it every frame to start or
		/// stop the ping coroutine.
		/// </summary>
		[SerializeField] private bool _connectionOpened = false;
		[SerializeField] private ResponseHandler responseHandler;
		
		private IEnumerator routine;
		/// <summary>
		/// Time in ms of Connect or of the last ping sent; PingCoroutine compares it with the
		/// current time to decide when to close.
		/// </summary>
		private long _lastPingTimeMs; 
		/// <summary>
		/// Keyed by request id; an entry is removed once its reply has been handled, and the whole
		/// dictionary is replaced on each Connect.
		/// </summary>
		private Dictionary<int, Action<string, long, object>> _callbackHandlers;
		/// <summary>
		/// Written by OnReceived and read by Update and Disconnect, always inside a lock on _lock.
		/// </summary>
		private Queue<byte[]> _messageQueue = new Queue<byte[]>();
		private readonly object _lock = new object();
		private INetworkClient _gameAppClient = new TcpNetClient();
		private readonly SerializationContext _serialContext = new SerializationContext();
		
		public string Address { get { return address; } }
		public int Port { get { return port; } }
		public string Session { get; set; }
		public bool ConnectionOpened { get { return _connectionOpened; } }
		
		public IResponseHandler ResponseHandler
		{
			get { return responseHandler; }
		}

		/// <summary>
		/// Each frame syncs the ping coroutine with the connection flag, then starts one
		/// HandleMessage per queued message in arrival order.
		/// </summary>
		private void Update()
		{
			if (_connectionOpened && routine == null)
			{
                routine = PingCoroutine();
                StartCoroutine(routine);
            }
			else if (!_connectionOpened && routine != null)
			{
				StopCoroutine(routine);
				routine = null;
			}

			while (_messageQueue.Count > 0)
			{
				byte[] message;
				lock (_lock)
				{
					message = _messageQueue.Dequeue();
				}
				StartCoroutine(HandleMessage(message));
			}
		}
		
		public void Connect()
		{
			// Resets the ping clock so the timeout in PingCoroutine counts from this connect and
			// not from an older session.
			_lastPingTimeMs = TimeManager.SupposedTimeMs;
			
			// Replacing the dictionary drops any callbacks still waiting from an earlier
			// connection.
			initHandlers();
			
			_gameAppClient.OnClosed(OnClosed);
			_gameAppClient.OnOpened(OnOpened);
			_gameAppClient.OnReceived(OnReceived);
			_gameAppClient.Connect(address, port);
		}

		public void Disconnect()
		{
			// Returns early when the flag is already false, so the callbacks, queue and session
			// are kept if the socket closed by itself.
			if (!_connectionOpened)
				return;
			
			responseHandler.Clear();
			
			_connectionOpened = false;
			_callbackHandlers.Clear();
			// Drops every subscriber; callers must subscribe again before the next Connect to
			// learn its result.
			OnConnectHandler = (a, b) => { };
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
		
		
		/// <summary>
		/// The wrapper reads the reply type from the callback's third parameter: for a callback
		/// taking (string, long, X), GetActionType builds Action&lt;string, long, X&gt; and generic
		/// argument 2 is X. A second Send with the same id replaces the earlier callback.
		/// </summary>
		public void Send<TRq, TRs>(NetworkRequest<TRq> request, Action<string, long, TRs> callback)
			where TRq : INetworkPayload
			where TRs : INetworkPayload
		{
			_callbackHandlers[request.id] = (string session, long time, object o) => {
				MsgPackReader reader = (MsgPackReader) o;
				var outType = Expression.GetActionType(callback.Method.GetParameters().Select(p => p.ParameterType).ToArray()).GetGenericArguments()[2];
				TRs trs = (TRs) reader.ReadValue(outType, true);
				
				if (ShowLogs)
					Debug.Log("MetaServer << res: type: " + outType + ", session: "+ session + "\r\n payload: " + trs);
				
				callback(session, time, trs);
			};
			
			this.Send(request);
		}
		
		/// <summary>
		/// Message layout is request id, Session (null before sign-in), request name, then the
		/// payload written with its declared payload type.
		/// </summary>
		public void Send<T>(NetworkRequest<T> request) where T : INetworkPayload
		{
			if (ShowLogs)
				Debug.Log("MetaServer >> req: " + request + "\r\n payload: " + request.GetPayload());
			
			using (MemoryStream message = new MemoryStream())
			{
				MsgPackWriter writer = new MsgPackWriter(message, _serialContext);
				
				writer.Write(request.id);
				writer.Write(Session);
				writer.Write(request.Name);

				writer.WriteValue(request.GetPayload(), request.GetPayloadType());
				
				Send(message.ToArray());
			}
		}
		
		/// <summary>
		/// AddResponseHandler appends, so each Connect without a Disconnect in between adds another
		/// PongHandler for "pongResponse"; Disconnect clears them.
		/// </summary>
		private void initHandlers()
		{
			_callbackHandlers = new Dictionary<int, Action<string, long, object>>();
			
			if (null == responseHandler)
			{
				responseHandler = this.gameObject.AddComponent<ResponseHandler>();
			}
			
			responseHandler.AddResponseHandler("pongResponse", new PongHandler());
			
			// Removing before adding keeps a single subscription however many times Connect is
			// called.
			_gameAppClient.OnError -= _gameAppClient_OnError;
			_gameAppClient.OnError += _gameAppClient_OnError;
		}

		private void _gameAppClient_OnError(string err)
		{
			OnConnectHandler(false, err);
		}

		/// <summary>
		/// Waits 2 s, then pings every PingIntervalSeconds; closes the socket once more than
		/// MaxPingIntervalSeconds have passed since Connect or the last ping.
		/// </summary>
		IEnumerator PingCoroutine()
		{
			yield return new WaitForSeconds(2f);
			while(true)
			{
				// Integer division truncates: 25000 ms since the last ping gives 25 > 20 and
				// closes, while 20999 ms gives 20 and keeps running.
				if ((TimeManager.SupposedTimeMs - _lastPingTimeMs) / 1000 > MaxPingIntervalSeconds)
				{
					_gameAppClient.Close();
					yield break;
				}

                // The timestamp moves when a ping is sent, not when a pong arrives.
                if (_connectionOpened)
                {
                    _lastPingTimeMs = TimeManager.SupposedTimeMs;
                    this.Send(new PingRequest());
                }
				
				yield return new WaitForSeconds(PingIntervalSeconds);
			}
		}

		private void Send(byte[] message)
		{
            _gameAppClient.Send(message);
		}

        /// <summary>
        /// Clearing the flag makes the next Update stop the ping coroutine.
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
		{
			_connectionOpened = false;
			EventManager.SendEvent<NetworkGameServerStateChangedEvent>(new NetworkGameServerStateChangedEvent { State = NetworkState.Closed });
		}

		private void OnOpened(object sender, EventArgs e)
		{
			_connectionOpened = true;
			OnConnectHandler(true, "Connected");
			EventManager.SendEvent<NetworkGameServerStateChangedEvent>(new NetworkGameServerStateChangedEvent {State = NetworkState.Connected});
		}
        
		/// <summary>
		/// Can be called off the main thread, so the bytes are only queued here, under the lock, and
		/// handled in Update.
		/// </summary>
		private void OnReceived(object sender, BytesEventArgs message)
		{
			if (ShowLogs)
				Debug.Log($"MetaServer << Packet received with {message.Message.Length} bytes");

			lock (_lock)
			{
				_messageQueue.Enqueue(message.Message);
			}
		}

		/// <summary>
		/// All work happens before the first yield, so StartCoroutine runs it to the end
		/// immediately. The header is read in order as int32 request id, response name, then int64
		/// server time, leaving the reader at the payload for the callback or handlers.
		/// </summary>
		IEnumerator HandleMessage(byte[] message)
		{
			using (MemoryStream messageStream = new MemoryStream(message))
			{
				MsgPackReader reader = new MsgPackReader(messageStream, _serialContext, Endianness.BigEndian);
				int reqId = reader.ReadInt32(true);
				string rsName = reader.ReadString(true);
				long timeMillis = reader.ReadInt64(true);
				
				// The session sent on to handlers is the current local one, not a value read from
				// the reply.
				var session = Session;
				Action<string, long, object> action;
				List<IHandler> handlers = null;
				// A matching request id takes priority over the response name.
				if (_callbackHandlers.TryGetValue(reqId, out action))
				{
					action(session, timeMillis, reader);
					_callbackHandlers.Remove(reqId);
				}
				else if (responseHandler.ResponseHandlersTryGetValue(rsName, out handlers))
				{
					responseHandler.SendPayloadToAll(reader, session, timeMillis, handlers);
				}
				else
				{
					string errorMessage = "Can not find handler with name: " + rsName;
					Debug.LogError(errorMessage);
				}
			}
			yield break;
		}

		private void OnDestroy()
		{
			_gameAppClient.OnError -= _gameAppClient_OnError;
		}
	}
}
