using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Core.Game.Network;
using Core.Game.Network.Arena;
using Core.Game.Network.Common;
using Core.Game.Network.Handlers;
using Core.Game.Network.Meta;
using Core.Game.Network.Meta.Handlers;
using Core.Game.Network.Meta.Requests;
using Example;
using Scripts.Common;
using Scripts.Common.Data;
using Tests.Support;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Network
{
    /// <summary>Jobs 1-5: the meta session, keep-alive, error popup, joining and rejoining an arena.</summary>
    public class NetworkJobTests : GameTest
    {
        class PongCounter : IHandler
        {
            public int Count;
            public void Handle(string session, long timestamp, INetworkPayload payload) { Count++; }
            public Type GetPayloadType() { return typeof(EmptyRequestPayload); }
        }

        static GameObject ErrorPopup()
        {
            return (GameObject)typeof(ErrorMessageController).GetField("visualRoot", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(Find<ErrorMessageController>());
        }

        void StartToLobby()
        {
            FinishTutorial();
            StartGame();
            Assert.True(RunUntil(() => InScene("lobby"), 15));
        }

        [Fact]
        public void MetaSessionFillsGameDataAndOpensTheLobby()
        {
            StartToLobby();

            var meta = Find<MetaServer>();
            Assert.True(meta.ConnectionOpened);
            Assert.NotNull(meta.Session);
            var gameData = Find<GameData>();
            var receipt = (ReceiptCondition)gameData.FindReceipt(42).Condition;
            Assert.Equal(41, receipt.produceTypeId);
            Assert.Equal(Constants.ENTITY_TYPE_ID_RESOURCE_MONEY, receipt.Inputs[0].TypeId);
            Assert.Equal("12", gameData.FindItem(60).SubType);
            Assert.Same(gameData.FindReceipt(42), gameData.FindInventoryItem(42).itemDataLink);
            Assert.False(ErrorPopup().activeSelf);
        }

        [Fact]
        public void PingsKeepTheSessionAndSilenceClosesIt()
        {
            FinishTutorial();
            StartGame();
            Assert.True(RunUntil(() => Find<MetaServer>() != null, 5));
            var meta = Find<MetaServer>();
            meta.PingIntervalSeconds = 1;
            meta.MaxPingIntervalSeconds = 2;
            Assert.True(RunUntil(() => InScene("lobby"), 15));
            var pongs = new PongCounter();
            meta.ResponseHandler.AddResponseHandler("pongResponse", pongs);

            Assert.True(RunUntil(() => pongs.Count >= 3, 10));
            Assert.True(meta.ConnectionOpened);

            // No frames for longer than the limit, as when the app is paused: no ping goes out.
            Thread.Sleep(3500);
            Assert.True(RunUntil(() => !meta.ConnectionOpened, 5));
        }

        [Fact]
        public void ServerErrorShowsThePopup()
        {
            StartToLobby();
            var meta = Find<MetaServer>();

            meta.Session = "expired";
            meta.Send(new GetCurrentArenaRequest());

            Assert.True(RunUntil(() => ErrorPopup().activeSelf, 5));
            Assert.Equal("getCurrentArena: no valid session", Go("ErrorText").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void FailedConnectShowsThePopup()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            HostSettings.MetaPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            FinishTutorial();
            StartGame();

            Assert.True(RunUntil(() => Find<ErrorMessageController>() != null && ErrorPopup().activeSelf, 10));
            Assert.False(InScene("lobby"));
        }

        [Fact]
        public void LobbyFightJoinsTheArena()
        {
            StartToLobby();

            HostInput.Execute("click Button_BattleRed", TextWriter.Null);

            Assert.True(RunUntil(() => InScene("battle"), 10));
            var playerData = Find<PlayerData>();
            Assert.NotEqual(0, playerData.ArenaMeID);
            Assert.Same(Find<GameData>().FindReceipt(42), playerData.FindReceiptInstance(42).dictReceiptInfo);
            Assert.NotNull(Find<ArenaServer>().Session);
        }

        [Fact]
        public void RestartDuringABattleRejoinsIt()
        {
            StartToLobby();
            Assert.Equal("kingdom", Find<PlayerData>().CurrentFractionAlias);
            bool created = false;
            Find<MetaServer>().Send<CreateTicketRequestPayload, CreateTicketResponsePayload>(
                new CreateTicketRequest(true, "circus"), (s, t, p) => created = true);
            Assert.True(RunUntil(() => created, 5));

            // The app starts again while its battle runs on the server.
            EngineHost.Reset();
            Scenes.RegisterAll();
            StartGame();

            Assert.True(RunUntil(() => InScene("battle"), 15));
            Assert.Equal("circus", Find<PlayerData>().CurrentFractionAlias);
            Assert.NotNull(Find<ArenaServer>().Session);
        }
    }
}
