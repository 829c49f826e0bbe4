/*
 * Carries a status, the arena's ip, port and token as strings, and its arena info.
 */
using System;
using Core.Game.Network.Common;

namespace Core.Game.Network.Meta.Handlers
{
    public class GetCurrentArenaResponsePayload : INetworkPayload
    {
        public String status;

        public String ip;
        public String port;
        public String token;

        public ArenaInfo arenaInfo;
    }
}
