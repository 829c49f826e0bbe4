/*
 * Holds the local player's id and the profiles of the players in an arena.
 */
using System.Collections.Generic;

namespace Core.Game.Network.Common
{
    public class ArenaInfo
    {
        public long selfPlayerId;
        public List<PlayerProfileInfo> arenaPlayerProfiles;
    }
}
