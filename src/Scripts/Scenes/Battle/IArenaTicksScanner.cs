/*
 * Publishes each arena tick to subscribers as a long together with that tick's ITickData.
 */
using Core.Game.Network.Arena;
using System;

namespace Scripts.Scenes.Battle {
    public interface IArenaTicksScanner {
        event Action<long, ITickData> OnTick;
    }
}
