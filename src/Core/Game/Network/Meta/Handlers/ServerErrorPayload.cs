/*
 * Carries the message text of an error reported by the server.
 */
using System;
using Core.Game.Network.Common;
using UnityEngine.Scripting;

namespace Core.Game.Network.Meta.Handlers
{
        public class ServerErrorPayload : INetworkPayload
        {
                public String message;
        }
}
