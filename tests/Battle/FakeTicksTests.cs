/*
 * Checks the offline tick scanner on its own: added to a fresh GameObject and subscribed through
 * IArenaTicksScanner, it must, over two seconds of frames, send ticks numbered 0, 1 and 2 with
 * non-null data, the first two between 0.5 and 0.6 s apart.
 */
using System.Collections.Generic;
using Scripts.Scenes.Battle;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    /// <summary>Job 28: the offline scanner that stands in for the arena's ticks.</summary>
    public class FakeTicksTests : EngineTest
    {
        [Fact]
        public void FakeScannerTicksEveryHalfSecondToItsSubscribers()
        {
            var scanner = new GameObject("ArenaTicksScanner").AddComponent<ArenaFakeTicksScanner>();
            IArenaTicksScanner bound = scanner;
            var ticks = new List<long>();
            var times = new List<float>();
            bound.OnTick += (index, data) =>
            {
                ticks.Add(index);
                times.Add(Time.time);
                Assert.NotNull(data);
            };
            RunFor(2f);
            Assert.Equal(new long[] { 0, 1, 2 }, ticks);
            Assert.InRange(times[1] - times[0], 0.5f, 0.6f);
        }
    }
}
