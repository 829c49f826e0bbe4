/*
 * Base for typed response handlers. Handle stores the server timestamp and the local realtime of
 * that sync in TimeManager, then casts the payload to P, so a payload of any other type throws
 * before HandleResponse runs.
 */
using System;
using Core.Game.Network.Common;
using Game.Managers;
using UnityEngine;

namespace Core.Game.Network.Handlers
{
    public abstract class BaseHandler<P> : IHandler where P : INetworkPayload
    {
        public void Handle(string session, long timestamp, INetworkPayload payload)
        {
            TimeManager.ServerTime = timestamp;
            TimeManager.LastSyncTimeFromStartUp = Time.realtimeSinceStartup;
            HandleResponse(session, timestamp, (P) payload);
        }

        public Type GetPayloadType()
        {
            return typeof(P);
        }

        public abstract void HandleResponse(string session, long timestamp, P payload);
    }
}
