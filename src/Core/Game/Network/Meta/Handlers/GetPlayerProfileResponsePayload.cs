/*
 * Carries a player id and an inventory of item instances; ToString prints the inventory list
 * through the Printify extension.
 */
using System;
using System.Collections.Generic;
using Core.Game.Network.Common;
using Game.Utils;
using Scripts.Core.Game.Network.Dto;

namespace Core.Game.Network.Meta.Handlers
{
    public class GetPlayerProfileResponsePayload : INetworkPayload
    {
        public Int64 playerId;
        public List<ItemInstanceDto> inventory;

        public override string ToString()
        {
            return string.Format("PlayerId: {0}, Inventory: {1}", playerId, inventory.Printify());
        }
    }
}
