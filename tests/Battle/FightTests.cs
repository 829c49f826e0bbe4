/*
 * Plays short fights and checks the views: a swordsman walking and striking, a unit's death
 * effect, a clown fired from a cannon, and the debug markers. Units come from Build plus direct
 * MakeUnit requests, and the tests read the Animator's integer "state", tick actors caught through
 * OnTick, and child transforms by name.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Game.Network.Arena;
using Core.Game.Network.Arena.Requests;
using Core.Game.Network.Common;
using Scripts.Common.Data;
using Scripts.Common;
using Scripts.Scenes.Battle;
using Scripts.Scenes.Battle.Views;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    /// <summary>Jobs 24 and 27: units walking and striking, and the debug overlay on them.</summary>
    public class FightTests : BattleTest
    {
        static int AnimatorState(UnitView unit)
        {
            // The tests read 1 as walking, 2 as attacking and 0 as idle.
            return unit.GetComponentInChildren<Animator>().GetInteger("state");
        }

        [Fact]
        public void UnitWalksSmoothlyThenStrikesAtItsHitIntervalAndTheLifeBarShows()
        {
            QuickArena();
            EnterBattle();
            UnitView unit = Swordsman();
            BaseEntityView castle = View(40, false);
            GameObject lifeBlock = castle.transform.Find("CanvasEntityGUI/LifeBar/LifeBlock").gameObject;
            Assert.False(lifeBlock.activeSelf);

            // Walking: the view passes through more places than the ticks give.
            ActorDto actor = unit.Entity, foe = castle.Entity;
            Find<ArenaTicksScanner>().OnTick += (t, d) =>
            {
                // The ?? keeps the last known actor when a tick has no entry for the unit.
                actor = d.Actors.FirstOrDefault(a => a.id == unit.Id) ?? actor;
                foe = d.Actors.First(a => a.id == castle.Id);
            };
            var places = new HashSet<float>();
            var ticks = new HashSet<double>();
            // While walking, the view's y is collected each frame and the actor's y each tick,
            // until its first process turns to ATTACK.
            Assert.True(RunUntil(() =>
            {
                if (AnimatorState(unit) == 1)
                {
                    places.Add(unit.transform.position.y);
                    ticks.Add(actor.y);
                }
                return actor.processes[0]["actionType"].ToString() == "ATTACK";
            }, 6));
            // Exceeding the tick positions by more than two shows the view moves between ticks.
            Assert.True(places.Count > ticks.Count + 2);

            // The swordsman hits every second with a half-second clip: attack, then idle.
            Assert.True(RunUntil(() => AnimatorState(unit) == 2, 1));
            Assert.True(RunUntil(() => AnimatorState(unit) == 0, 1));
            Assert.True(RunUntil(() => AnimatorState(unit) == 2, 1.5f));
            // The castle's life bar, hidden at start, appears once it takes damage.
            Assert.True(RunUntil(() => lifeBlock.activeSelf, 2));
            Assert.True(foe.life < 2000);
        }

        [Fact]
        public void KilledUnitLeavesItsDeathEffectWhichShrinksAndGoes()
        {
            QuickArena();
            Server.Settings.BotThinkMs = 300; // the bot builds its barracks beside ours and trains swordsmen
            EnterBattle();
            UnitView unit = Swordsman();
            // The fog plane is held before the death because it outlives the unit under the death
            // effect.
            Transform plane = unit.transform.Find("FOWPlane(Clone)");
            Assert.True(RunUntil(() => unit == null, 30));

            GameObject effect = plane.parent.gameObject;
            Assert.Equal("UnitDieEffect(Clone)", effect.name);
            Assert.True(effect.activeInHierarchy);
            float scale = plane.localScale.x;
            RunFor(2f);
            // After 2 s it has shrunk to at most 80% of its scale but not vanished.
            Assert.InRange(plane.localScale.x, 0.01f, scale * 0.8f);
            Assert.True(RunUntil(() => effect == null, 4));
        }

        [Fact]
        public void ClownFliesOutOfTheCannonInAnArc()
        {
            // These prefs select the circus faction, whose receipts the cannon and clown below
            // use.
            PlayerPrefs.SetInt(Constants.BUY_FRACTION_CIRCUS_TOKEN, 1);
            PlayerPrefs.SetString("CURRENT_FRACTION", "circus");
            QuickArena();
            EnterBattle();
            Build(BUILD_MINE, MINE, 27, 4);
            BaseEntityView cannon = Build(58, 59, 27, 12);
            Find<ArenaServer>().Send<MakeUnitRequestPayload, EmptyRequestPayload>(new MakeUnitRequest
            {
                ReceiptId = Find<PlayerData>().FindReceiptInstance(60).id, BuildingId = cannon.Id
            }, (s, t, p) => { });
            Assert.True(RunUntil(() => View(12) != null, 10));

            var clown = (UnitView)View(12);
            Transform model = clown.GetComponentInChildren<Animator>().transform;
            Assert.True(cannon.transform.Find("boom").GetComponent<ParticleSystem>().isPlaying);
            // The clown starts level with the cannon, within 0.5.
            Assert.InRange(clown.transform.position.y - cannon.transform.position.y, -0.5f, 0.5f);
            float highest = 0;
            // Eighteen frames of 1/30 s, each with about as much real time slept, cover the
            // flight; the smallest local z is the arc's peak.
            for (int frame = 0; frame < 18; frame++)
            {
                EngineHost.RunFrame(1f / 30);
                System.Threading.Thread.Sleep(33);
                highest = System.Math.Min(highest, model.localPosition.z);
            }
            Assert.InRange(highest, -1f, -0.8f);
            // Landed, the model's local z is back at 0.
            Assert.Equal(0f, model.localPosition.z);
        }

        [Fact]
        public void DebugToggleAddsMarkersSizedFromRadiiAndRemovesThem()
        {
            QuickArena();
            EnterBattle();
            UnitView unit = Swordsman();
            Type("click ButtonDebug");
            RunFor(0.1f);

            Transform marker = unit.transform.Find("DebugInfo(Clone)");
            // Each marker scale is its radius over 600; the castle's marker has no aggro child.
            Assert.Equal(20 / 600f, marker.Find("width").localScale.x, 4);
            Assert.Equal(200 / 600f, marker.Find("aggro").localScale.x, 4);
            Transform castleMarker = View(40).transform.Find("DebugInfo(Clone)");
            Assert.Null(castleMarker.Find("aggro"));

            Type("click ButtonDebug");
            RunFor(0.1f);
            // The second click removes every object with the debug tag.
            Assert.Empty(GameObject.FindGameObjectsWithTag(Constants.TAG_DEBUG_VIEW));
        }
    }
}
