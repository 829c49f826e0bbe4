/*
 * Wraps one arena tick response as ITickData, holding its tick number, timing values, actors and
 * per-player tick infos. Actors and TickInfos build a new array on every access, so callers cannot
 * alter the stored lists through them.
 */
using Core.Game.Network.Arena;
using Core.Game.Network.Arena.Handlers;
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Scenes.Battle
{
    public class TickData : ITickData
    {
        long tick;

        /// <summary>
        /// The millisecond values are public fields as well as properties, so they can be written
        /// directly; BattleState reads CurrentTickMillis minus StartedAtMillis as elapsed time.
        /// </summary>
        public long currentTickMillis;

        public long startedAtMillis;

        public long finishedAtMillis;

        List<ActorDto> actors = new List<ActorDto>();

        List<PlayerTickInfo> tickInfos = new List<PlayerTickInfo>();

        public TickData(TickResponsePayload payload)
        {
            this.tick = payload.tick;
            this.actors = payload.actors;
            this.tickInfos = payload.playerTickInfos;

            this.currentTickMillis = payload.currentTickMillis;
            this.startedAtMillis = payload.startedAtMillis;
            this.finishedAtMillis = payload.finishedAtMillis;
        }

        /// <summary>
        /// This constructor sets nothing, leaving tick and the millisecond values at 0 and both
        /// lists empty.
        /// </summary>
        public TickData(IServerEntity[] bEnitites, IServerEntity[] uEntities)
        {
        }

        public long Tick
        {
            get
            {
                return tick;
            }
        }

        public long CurrentTickMillis
        {
            get
            {
                return currentTickMillis;
            }
        }

        public long StartedAtMillis
        {
            get
            {
                return startedAtMillis;
            }
        }

        public long FinishedAtMillis
        {
            get
            {
                return finishedAtMillis;
            }
        }

        public ActorDto[] Actors
        {
            get
            {
                return actors.ToArray();
            }
        }

        public PlayerTickInfo[] TickInfos
        {
            get
            {
                return tickInfos.ToArray();
            }
        }
    }
}
