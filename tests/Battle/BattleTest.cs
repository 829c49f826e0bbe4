using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Core.Game.Network.Arena;
using Core.Game.Network.Arena.Requests;
using Core.Game.Network.Common;
using Example;
using Scripts.Common.Data;
using Scripts.Scenes.Battle;
using Scripts.Scenes.Battle.GameFieldData;
using Scripts.Scenes.Battle.States;
using Scripts.Scenes.Battle.Views;
using Scripts.Scenes.Battle.Views.ViewProcesses;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Battle
{
    /// <summary>
    /// A returning player starts the game, presses the lobby's battle button (a fight with the bot,
    /// the lobby's default mode) and waits until the battle scene runs its BattleState. The human
    /// is the arena's second player: not inverted, base at the bottom rows (castle at i 29, j 8).
    /// </summary>
    public abstract class BattleTest : GameTest
    {
        protected const long MINE = 43, BARRACKS = 41, SWORDSMAN = 10;
        protected const long BUILD_MINE = 44, BUILD_BARRACKS = 42, TRAIN_SWORDSMAN = 68;

        protected void EnterBattle()
        {
            FinishTutorial();
            StartGame();
            Assert.True(RunUntil(() => InScene("lobby"), 15));
            GameObject.Find("Button_BattleRed").GetComponent<Button>().onClick.Invoke();
            Assert.True(RunUntil(() => InScene("battle"), 10));
            Assert.True(RunUntil(() => Find<BattleController>() != null && Find<BattleController>().State == GeneralStates.PlayingBattle, 5));
        }

        protected static string Text(string name)
        {
            return Go(name).GetComponent<Text>().text;
        }

        protected static BaseEntityView View(long typeId, bool my = true)
        {
            return Object.FindObjectsOfType<BaseEntityView>().FirstOrDefault(v => v.TypeId == typeId && v.My == my);
        }

        protected static Cell CellAt(int x, int y)
        {
            return Object.FindObjectsOfType<Cell>().First(c => c.Pos == new Vector2Int(x, y));
        }

        protected static T Field<T>(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                    return (T)f.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        // Sends makeBuilding as the drag handler does and waits until the building stands.
        protected BaseEntityView Build(long receipt, long typeId, int i, int j)
        {
            Find<ArenaServer>().Send<MakeBuildingRequestPayload, EmptyRequestPayload>(new MakeBuildingRequest
            {
                I = i, J = j, ReceiptId = Find<PlayerData>().FindReceiptInstance(receipt).id
            }, (s, t, p) => { });
            Func<BaseEntityView> view = () => Object.FindObjectsOfType<BaseEntityView>().FirstOrDefault(v => v.My && v.TypeId == typeId && v.Entity.i == i && v.Entity.j == j);
            Assert.True(RunUntil(() => view() != null && view().GetComponent<UnderConstructionProcess>() == null, 5));
            return view();
        }

        // Barracks right below the enemy castle (rows 1-2, column 8) and a swordsman made there:
        // it walks a few steps and strikes the castle. Needs the money of a short-build arena.
        protected UnitView Swordsman()
        {
            Build(BUILD_MINE, MINE, 27, 4);
            Train(Build(BUILD_BARRACKS, BARRACKS, 5, 8));
            Assert.True(RunUntil(() => View(SWORDSMAN) != null, 10));
            return (UnitView)View(SWORDSMAN);
        }

        protected static void Train(BaseEntityView barracks)
        {
            Find<ArenaServer>().Send<MakeUnitRequestPayload, EmptyRequestPayload>(new MakeUnitRequest
            {
                ReceiptId = Find<PlayerData>().FindReceiptInstance(TRAIN_SWORDSMAN).id, BuildingId = barracks.Id
            }, (s, t, p) => { });
        }

        protected void QuickArena(int money = 1000)
        {
            Server.Settings.StartMoney = money;
            Server.Settings.BuildMs = 300;
            Server.Settings.BotThinkMs = 3600000; // a bot that stays still: nothing else moves on the field
        }
    }
}
