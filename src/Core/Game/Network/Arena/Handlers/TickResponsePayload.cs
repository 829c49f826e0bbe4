/*
 * Carries one server tick: its number, each actor's state, each player's resource count, and the
 * current, start and finish times in milliseconds.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Game.Network.Common;

namespace Core.Game.Network.Arena.Handlers
{
    public class TickResponsePayload : INetworkPayload
    {
        public long tick;
        public List<ActorDto> actors;
        public List<PlayerTickInfo> playerTickInfos;
        public long currentTickMillis;
        public long startedAtMillis;
        public long finishedAtMillis;
        
        public override string ToString()
        {
            // Lists players first and then actors, each joined by spaces; both lists must be
            // non-null because Select is called on them.
            return string.Format("Tick: {0}, CurrentTickMillis: {3}, PlayerTickInfos: {1}, Actors: {2}", tick, string.Join(" ", playerTickInfos.Select(a => a.ToString()).ToArray()), string.Join(" ", actors.Select(a => a.ToString()).ToArray()), currentTickMillis);
        }
    }
}
