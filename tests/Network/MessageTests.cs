using System;
using System.Collections.Generic;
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
using GameDevWare.Serialization;
using GameDevWare.Serialization.MessagePack;
using Scripts.Common.Data;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Network
{
    public class MessageTests : EngineTest
    {
        /// <summary>Records what a named response hands it.</summary>
        class Recorder : IHandler
        {
            public readonly List<INetworkPayload> Got = new List<INetworkPayload>();
            public void Handle(string session, long timestamp, INetworkPayload payload) { Got.Add(payload); }
            public Type GetPayloadType() { return typeof(GetCurrentArenaResponsePayload); }
        }

        static Dictionary<string, object> Map(params object[] pairs)
        {
            var map = new Dictionary<string, object>();
            for (int i = 0; i < pairs.Length; i += 2)
                map[(string)pairs[i]] = pairs[i + 1];
            return map;
        }

        static List<object> List(params object[] items)
        {
            return new List<object>(items);
        }

        static Dictionary<string, object> Item(long id, string type, Dictionary<string, object> typePayload)
        {
            return Map("id", id, "name", "item" + id, "type", type, "typePayload", typePayload, "icon", Map("atlas", "units", "frames", List(1L, 2L)));
        }

        [Fact]
        public void SetupDataAsTheServerWritesItFillsTheConditions()
        {
            var props = Map("vars", List(Map("name", "hitPoints", "value", 800L), Map("name", "fraction", "value", "circus")),
                "mods", List(Map("type", "DAMAGE_HIT_INTERVAL", "value", Map("inc", 1000L, "mul", 0L))));
            var payload = Map("version", 3L, "items", List(
                Item(14, "RESOURCE", Map("resourceType", "MONEY")),
                Item(12, "UNIT", Map("props", props)),
                Item(50, "BUILDING", Map()),
                Item(41, "BUILDING", Map("buildingType", "BARRACKS_BUILDING", "produceReceipts", List(60L), "props", Map("vars", List(), "mods", List()))),
                Item(60, "RECEIPT", Map("produceTypeId", 12L, "input", List(
                    Map("expressionType", "COUNT", "typeId", 14L, "operand", "GTE", "value", 30L),
                    Map("expressionType", "COUNT", "typeId", 41L, "operand", "GT", "value", 0L))))));
            var bytes = new MemoryStream();
            new MsgPackWriter(bytes, new SerializationContext()).WriteValue(payload, typeof(Dictionary<string, object>));
            bytes.Position = 0;
            var read = (GetSetupDataResponsePayload)new MsgPackReader(bytes, new SerializationContext(), Endianness.BigEndian)
                .ReadValue(typeof(GetSetupDataResponsePayload));

            var gameData = new GameObject("GameData").AddComponent<GameData>();
            gameData.SetupMainDictionary(read);

            var unit = (UnitCondition)gameData.FindItem(12).Condition;
            Assert.Equal("800", unit.GetVarValue("hitPoints"));
            Assert.Equal("circus", unit.GetVarValue("fraction"));
            Assert.Equal(1000, unit.GetModifier("DAMAGE_HIT_INTERVAL").ValueInc);
            var building = (BuildingCondition)gameData.FindItem(41).Condition;
            Assert.Equal("BARRACKS_BUILDING", building.buildingType);
            Assert.Equal(new long[] { 60 }, building.produceReceipts);
            Assert.Same(building, gameData.FindItem("BUILDING", "BARRACKS_BUILDING").Condition);
            Assert.Null(building.GetModifier("DAMAGE_HIT_INTERVAL"));
            Assert.Equal("0", building.GetVarValue("hitPoints"));
            var receipt = (ReceiptCondition)gameData.FindReceipt(60).Condition;
            Assert.Equal(12, receipt.produceTypeId);
            Assert.Equal(2, receipt.Inputs.Length);
            Assert.Equal(14, receipt.Inputs[0].TypeId);
            Assert.Equal(30, receipt.Inputs[0].Value);
            Assert.Equal(RECEIPT_OPERAND.GTE, receipt.Inputs[0].Operand);
            Assert.Equal(41, receipt.Inputs[1].TypeId);
        }

        /// <summary>
        /// A reply carrying the request's id goes to that request's callback, even when a handler
        /// waits under the reply's name; a message with another id goes to the named handlers.
        /// </summary>
        [Theory]
        [InlineData(typeof(MetaServer))]
        [InlineData(typeof(ArenaServer))]
        public void ReplyGoesToItsCallbackAndPushToTheNamedHandler(Type serverType)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var go = new GameObject("Server", typeof(ResponseHandler));
            var server = (INetworkManager)go.AddComponent(serverType);
            SetField(server, "address", "127.0.0.1");
            SetField(server, "port", ((IPEndPoint)listener.LocalEndpoint).Port);
            SetField(server, "responseHandler", go.GetComponent<ResponseHandler>());
            server.OnConnectHandler += (ok, message) => { };
            Assert.False(go.GetComponent<ResponseHandler>().ResponseHandlersTryGetValue("getCurrentArenaResponse", out _));
            server.Connect();
            using (Socket peer = listener.AcceptSocket())
            {
                Assert.True(RunUntil(() => (bool)server.GetType().GetProperty("ConnectionOpened").GetValue(server), 5));
                var named = new Recorder();
                server.ResponseHandler.AddResponseHandler("getCurrentArenaResponse", named);
                var replies = new List<GetCurrentArenaResponsePayload>();
                server.Send<EmptyRequestPayload, GetCurrentArenaResponsePayload>(new GetCurrentArenaRequest(), (s, t, p) => replies.Add(p));
                int id = ReadRequestId(peer);

                peer.Send(Frame(-1, "getCurrentArenaResponse", Map("status", "PUSHED")));
                peer.Send(Frame(id, "getCurrentArenaResponse", Map("status", "NOT_ACTIVE", "queue", Map("place", 3L, "names", List("a", "b")))));

                Assert.True(RunUntil(() => replies.Count == 1 && named.Got.Count == 1, 5));
                Assert.Equal("NOT_ACTIVE", replies[0].status);
                Assert.Equal("PUSHED", ((GetCurrentArenaResponsePayload)named.Got[0]).status);

                peer.Send(Frame(id, "getCurrentArenaResponse", Map("status", "AGAIN")));
                Assert.True(RunUntil(() => named.Got.Count == 2, 5));
                Assert.Single(replies);
            }
            listener.Stop();
        }

        static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        static int ReadRequestId(Socket peer)
        {
            var head = Receive(peer, 4);
            Array.Reverse(head);
            byte[] body = Receive(peer, BitConverter.ToInt32(head, 0));
            // The length counts the bytes written: id, session, name and payload end the frame.
            var values = new MessagePack.MessagePackReader(body);
            for (int i = 0; i < 4; i++)
                values.Skip();
            Assert.True(values.End);
            return new MsgPackReader(new MemoryStream(body), new SerializationContext(), Endianness.BigEndian).ReadInt32();
        }

        static byte[] Receive(Socket peer, int count)
        {
            var bytes = new byte[count];
            for (int got = 0; got < count;)
                got += peer.Receive(bytes, got, count - got, SocketFlags.None);
            return bytes;
        }

        static byte[] Frame(int id, string name, Dictionary<string, object> payload)
        {
            var body = new MemoryStream();
            var writer = new MsgPackWriter(body, new SerializationContext());
            writer.Write(id);
            writer.Write(name);
            writer.Write(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            writer.WriteValue(payload, typeof(Dictionary<string, object>));
            var head = BitConverter.GetBytes((int)body.Length);
            Array.Reverse(head);
            var frame = new MemoryStream();
            frame.Write(head);
            frame.Write(body.ToArray());
            return frame.ToArray();
        }
    }
}
