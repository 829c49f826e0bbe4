/*
 * Ends the battle in each of its ways and checks the result popup, the camera and the scene that
 * follows: time running out, leaving through the meta server, and swordsmen razing the enemy
 * castle. DropArena cuts the arena link or stops the server once ticks flow, and times in game
 * seconds from the last tick when the network popup shows and when the watch gives up. The
 * recovery tests then check where the game ends up after that helper returns.
 */
using Core.Game.Network.Arena;
using Core.Game.Network.Common;
using Core.Game.Network.Meta;
using Core.Game.Network.Meta.Requests;
using Scripts.Scenes.Battle;
using Scripts.Scenes.Battle.Common;
using Scripts.Scenes.Battle.States;
using Scripts.Scenes.Battle.Views;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    /// <summary>Jobs 25 and 26: the battle's end and the watch over stopped ticks.</summary>
    public class EndTests : BattleTest
    {
        bool Results()
        {
            // Every ending passes through ShowResults, so the tests wait for that state rather
            // than for a particular popup.
            return Find<BattleController>() != null && Find<BattleController>().State == GeneralStates.ShowResults;
        }

        [Fact]
        public void TimeUpGivesTheDrawPopupAndTheButtonReturnsToTheLobby()
        {
            // A one-second battle ends on time with neither castle destroyed, which gives the
            // draw.
            Server.Settings.BattleSeconds = 1;
            EnterBattle();
            Assert.True(RunUntil(Results, 5));

            Assert.NotNull(Go("TitleDraw"));
            Assert.Null(Go("TitleWin"));
            Assert.Null(Go("UpPanel"));
            Assert.True(Go("SoundLoose").GetComponent<AudioSource>().isPlaying);
            RunFor(1f);
            // A second after the results, the camera has moved to a height between 1 and 3.
            Assert.InRange(Camera.main.transform.position.y, 1f, 3f);
            // The ticks have ended, but the network watch went off with the battle's panels.
            RunFor(4f);
            Assert.Null(Go("NetworkProblemsPopup"));

            Type("click ButtonToLobby");
            Assert.True(RunUntil(() => InScene("lobby"), 3));
            // Going back closes the arena connection and restores timeScale to 1.
            Assert.False(Find<ArenaServer>().ConnectionOpened);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Logged("Exception"));
        }

        [Fact]
        public void LeavingTheBattleGivesTheLossPopup()
        {
            EnterBattle();
            // Removing the ticket on the meta server counts as leaving, so this player loses.
            Find<MetaServer>().Send<EmptyRequestPayload, RemoveTicketRequestPayload>(new RemoveTicketRequest(), (s, t, p) => { });
            Assert.True(RunUntil(Results, 3));
            Assert.NotNull(Go("TitleLoss"));
            Assert.Null(Go("TitleDraw"));
            RunFor(1f);
            Assert.True(Camera.main.transform.position.y > 1f);
        }

        [Fact]
        public void SwordsmenRazeTheCastleForTheWinPopupAndItsBurningRuin()
        {
            QuickArena();
            EnterBattle();
            // Held before the fight; Unity's == null turns true once the castle object is
            // destroyed.
            BaseEntityView castle = View(40, false);
            Build(BUILD_MINE, MINE, 27, 4);
            // Three barracks in row 5 at columns 4, 8 and 12 with three swordsmen each cost 50 + 3
            // * 80 + 9 * 20 = 470 of the 1000.
            foreach (int j in new[] { 4, 8, 12 })
            {
                BaseEntityView barracks = Build(BUILD_BARRACKS, BARRACKS, 5, j);
                for (int n = 0; n < 3; n++)
                    Train(barracks);
            }
            Assert.True(RunUntil(Results, 45));

            Assert.NotNull(Go("TitleWin"));
            Assert.True(castle == null);
            GameObject fire = Go("ExplosionAndFire(Clone)");
            Assert.True(fire.GetComponent<ParticleSystem>().isPlaying);
            Assert.NotNull(fire.transform.Find("Blast"));
            // Within 2.5 s the Blast child is gone while the fire object stays.
            RunFor(2.5f);
            Assert.Null(fire.transform.Find("Blast"));
        }

        // The arena connection, or the whole server, drops after the first tick; the watch counts game time.
        NetworkProblemsController DropArena(bool serverDown = false)
        {
            var watch = Find<NetworkProblemsController>();
            float dropped = 0;
            // Each tick overwrites the time, so after the drop it holds the last tick's game time.
            Find<ArenaTicksScanner>().OnTick += (t, d) => dropped = Time.time;
            // Filled ping and FPS texts show ticks and frames flowing before the link is cut.
            Assert.True(RunUntil(() => Text("PingValue").StartsWith("Ping: ") && Text("FpsValue") == "FPS: 30", 3));
            if (serverDown)
                Server.Stop();
            else
                Find<ArenaServer>().Disconnect();
            Assert.True(RunUntil(() => Go("NetworkProblemsPopup") != null, 5));
            // The popup follows the last tick by 3 s and the watch stops at 12 s, each within a
            // 0.1 s margin.
            Assert.InRange(Time.time - dropped, 3f, 3.1f);
            Assert.Null(Go("GameField"));
            Assert.True(RunUntil(() => !watch.enabled, 10));
            Assert.InRange(Time.time - dropped, 12f, 12.1f);
            return watch;
        }

        [Fact]
        public void StoppedTicksShowThePopupAndRecoveryRejoinsTheRunningBattle()
        {
            EnterBattle();
            NetworkProblemsController watch = DropArena();
            // watch == null holds once its object is destroyed, and the battle must be playing
            // again too.
            Assert.True(RunUntil(() => watch == null && Find<BattleController>() != null && Find<BattleController>().State == GeneralStates.PlayingBattle, 10));
            Assert.True(RunUntil(() => Text("TimerValue") != "", 3));
            Assert.Null(Go("NetworkProblemsPopup"));
        }

        [Fact]
        public void RecoveryAfterTheBattleEndedGoesToTheLobby()
        {
            Server.Settings.BattleSeconds = 2;
            EnterBattle();
            DropArena();
            // The arena has ended on the server by now (real time).
            System.Threading.Thread.Sleep(1500);
            Assert.True(RunUntil(() => InScene("lobby"), 10));
        }

        [Fact]
        public void RecoveryWithTheServerDownKeepsTheGameWithTheErrorPopup()
        {
            EnterBattle();
            DropArena(serverDown: true);
            // The failed recovery leaves the player in the battle scene with a non-empty error
            // text.
            Assert.True(RunUntil(() => Go("ErrorPopup") != null, 5));
            RunFor(1f);
            Assert.True(InScene("battle"));
            Assert.NotEqual("", Text("ErrorText"));
        }
    }
}
