/*
 * One server tick snapshot: its number, its timing in milliseconds, the state of every actor and
 * per-player info.
 */
using Core.Game.Network.Arena;

namespace Scripts.Scenes.Battle {
    public interface ITickData {
        long Tick { get; }
        long CurrentTickMillis { get; }
        long StartedAtMillis { get; }
        long FinishedAtMillis { get; }
        ActorDto[] Actors { get; }
        PlayerTickInfo[] TickInfos { get; }
    }
}
