/*
 * Maps response names to lists of handlers; MetaServer uses it for replies that have no
 * per-request callback. Handlers under one name run in the order they were added, and
 * SendPayloadToAll deserializes the payload once and hands the same object to each of them.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Collections.Concurrent;
using Core.Game.Network;
using Core.Game.Network.Handlers;
using GameDevWare.Serialization;
using GameDevWare.Serialization.MessagePack;
using Core.Game.Network.Common;

namespace Core.Game.Network
{
	/// <summary>
	/// Maps response names to handler lists.
	/// </summary>
	public class ResponseHandler : MonoBehaviour, IResponseHandler
	{
		private Dictionary<string, List<IHandler>> _responseHandlers = new Dictionary<string, List<IHandler>>();
		
		public void Clear()
		{
			_responseHandlers.Clear();
		}

		public void AddResponseHandler(string id, IHandler handler)
		{
			if (null == _responseHandlers)
			{
				_responseHandlers = new Dictionary<string, List<IHandler>>();
			}
			
			// Duplicates are allowed: adding the same handler twice makes it run twice per reply.
			if (!_responseHandlers.ContainsKey(id))
			{
				_responseHandlers[id] = new List<IHandler>();
			}
			
			_responseHandlers[id].Add(handler);
		}
		
		public void RemoveResponseHandler(string id, IHandler handler)
		{
			if (null == _responseHandlers)
				return;

			if (_responseHandlers.ContainsKey(id))
			{
				// A stored list is never empty, because emptied lists are removed below, so First
				// does not throw here.
				var h = _responseHandlers[id].First();
				if (h != null)
				{
					// List.Remove takes out only the first matching occurrence of the handler.
					_responseHandlers[id].Remove(handler);
					if (_responseHandlers[id].Count == 0)
					{
						_responseHandlers.Remove(id);
					}
				}
			}
		}

		public void SendPayloadToAll(MsgPackReader reader, string session, long timeMillis, List<IHandler> handlers)
		{
			if (handlers == null || handlers.Count == 0)
				return;

			// The payload type comes from the first handler, so every handler under one name must
			// accept that type; the reader must already be positioned at the payload.
			var payload = (INetworkPayload)reader.ReadValue(handlers[0].GetPayloadType(), true);
			
			// Iterating over a copy lets a handler add or remove handlers for this name during
			// dispatch without breaking the loop.
			foreach (var handler in handlers.ToArray())
			{
				handler.Handle(session, timeMillis, payload);
			}
		}

		public bool ResponseHandlersTryGetValue(string id, out List<IHandler> handlers)
		{
			return _responseHandlers.TryGetValue(id, out handlers);
		}
	}
}
