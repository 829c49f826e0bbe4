using System;
using System.Collections.Generic;
using Core.Game.Network.Arena;
using GameDevWare.Serialization;
using Scripts.Common;
using Scripts.Common.Data;
using Scripts.Core.Game.Network.Dto;
using Scripts.Scenes.Battle.Views;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Data
{
    public class ReceiptConditionTests : EngineTest
    {
        const long Barracks = 41;

        /// <summary>A battle entity as PlayerData counts it.</summary>
        class FakeEntity : IEntityView
        {
            public int Id => 1;
            public long TypeId { get; set; }
            public ActorDto Entity => null;
            public bool Visible => true;
            public bool My => true;
            public bool BuildingNow { get; set; }
            public event Action<IEntityView, ActorDto> OnClick { add { } remove { } }
            public event Action<IEntityView> OnDestroyMe { add { } remove { } }
            public void FirstUpdate(IPlayerData pd, ActorDto servEntity) { }
            public void UpdateView(long timestamp, ActorDto servEntity) { }
            public void Select(bool flag) { }
        }

        readonly PlayerData player = new GameObject("PlayerData").AddComponent<PlayerData>();

        static IndexedDictionary<string, object> Input(long typeId, string operand, long value)
        {
            return new IndexedDictionary<string, object>
            {
                ["expressionType"] = "COUNT", ["typeId"] = typeId, ["operand"] = operand, ["value"] = value,
            };
        }

        static ReceiptCondition Receipt(params IndexedDictionary<string, object>[] inputs)
        {
            var item = new GameObject("item").AddComponent<ItemData>();
            item.Setup(new ItemDto
            {
                id = 42, name = "receipt", type = Constants.CONDITION_TYPE_RECEIPT,
                typePayload = new Dictionary<string, object>
                {
                    ["produceTypeId"] = 43L, ["input"] = new List<object>(inputs),
                },
            });
            Assert.Equal("43", item.SubType);
            return (ReceiptCondition)item.Condition;
        }

        [Fact]
        public void MoneyAndBuildingInputsMustBothHold()
        {
            var receipt = Receipt(Input(Constants.ENTITY_TYPE_ID_RESOURCE_MONEY, "GTE", 50), Input(Barracks, "GT", 0));
            Assert.False(receipt.IsComplete(player));

            player.Inc(PlayerResources.Money, 50);
            Assert.False(receipt.IsComplete(player));

            player.AddEntity(new FakeEntity { TypeId = Barracks, BuildingNow = true });
            Assert.False(receipt.IsComplete(player));

            player.AddEntity(new FakeEntity { TypeId = Barracks });
            Assert.True(receipt.IsComplete(player));

            player.Inc(PlayerResources.Money, -1);
            Assert.False(receipt.IsComplete(player));
        }

        [Fact]
        public void EqualityOperands()
        {
            var eq = Receipt(Input(Barracks, "EQ", 1));
            var ne = Receipt(Input(Barracks, "NE", 1));
            Assert.False(eq.IsComplete(player));
            Assert.True(ne.IsComplete(player));

            player.AddEntity(new FakeEntity { TypeId = Barracks });
            Assert.True(eq.IsComplete(player));
            Assert.False(ne.IsComplete(player));
        }

        [Fact]
        public void LessThanOperands()
        {
            var lt = Receipt(Input(Barracks, "LT", 1));
            var lte = Receipt(Input(Barracks, "LTE", 1));
            player.AddEntity(new FakeEntity { TypeId = Barracks });
            Assert.False(lt.IsComplete(player));
            Assert.True(lte.IsComplete(player));
        }

        [Fact]
        public void NoPlayerIsNeverComplete()
        {
            Assert.False(Receipt().IsComplete(null));
        }
    }
}
