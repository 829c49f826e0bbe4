using System.Collections.Generic;
using System.Linq;
using Core.Game.Network.Arena;
using Core.Game.Network.Arena.Handlers;
using Scripts.Common.Data;
using Scripts.Scenes.Battle;
using Scripts.Scenes.Battle.GameFieldData;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    /// <summary>Jobs 18 and 19: the battle start and the ticks shown on the field.</summary>
    public class FieldTests : BattleTest
    {
        [Fact]
        public void InitStateShowsPanelsScalesFogAndReadiesTheBattle()
        {
            EnterBattle();

            Assert.NotNull(Go("UpPanel"));
            Assert.NotNull(Go("DownPanel"));
            Assert.NotNull(Go("FogRoot"));
            // 1080/1920 over the tablet's 0.75.
            Assert.Equal(0.75f, Go("FogRoot").transform.localScale.x, 3);
            // readyToBattle starts the server's clock: ticks come and the timer runs.
            Assert.True(RunUntil(() => Text("TimerValue") == "00:01", 5));
        }

        [Fact]
        public void TicksMakeAndRemoveViewsByActorIdAndOpenFogAroundOwnEntities()
        {
            EnterBattle();
            ITickData last = null;
            Find<ArenaTicksScanner>().OnTick += (t, d) => last = d;
            Assert.True(RunUntil(() => View(40) != null && View(40, false) != null && last != null, 3));
            var mine = View(40);
            var foe = View(40, false);

            // The own castle at i 29, j 8 stands as a 2x2 block at the bottom.
            Assert.Equal(new Vector3(-0.5f, -12.5f, 0f), mine.transform.position);
            Assert.Equal(new Vector3(-0.5f, 15.5f, 0f), foe.transform.position);
            var fog = Find<FogOfWarSystem>();
            Assert.Equal(FOWCellState.ShowAll, fog.GetCellState(new Vector2Int(8, 28)));
            Assert.NotEqual(FOWCellState.ShowAll, fog.GetCellState(new Vector2Int(8, 1)));
            Assert.Equal("100", Text("MoneysValue"));
            Assert.Equal(1, Find<PlayerData>().GetEntityCount(40));

            // A tick without the enemy castle removes its view; an actor of a type with no entity data gets none.
            Find<ArenaTicksScanner>().Handle(null, last.CurrentTickMillis + 1, new TickResponsePayload
            {
                actors = last.Actors.Where(a => a.id != foe.Id)
                    .Append(new ActorDto { id = 9999, type = "BUILDING", typeId = 999999, processes = new List<Dictionary<string, object>>() }).ToList(),
                playerTickInfos = new List<PlayerTickInfo>(),
                currentTickMillis = last.CurrentTickMillis, startedAtMillis = last.StartedAtMillis,
            });
            RunFor(1f / 30);
            Assert.True(foe == null);
            Assert.True(mine != null);
        }
    }
}
