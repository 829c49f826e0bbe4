/*
 * Describes the arena info response: the local player's id and the arena players' profiles. Also
 * defines the serializable receipt instance (id, type id and item data) that each profile lists.
 */
using System;
using System.Collections.Generic;
using Core.Game.Network.Common;
using UnityEngine.Scripting;

namespace Core.Game.Network.Arena.Handlers
{
    public class GetArenaInfoResponsePayload : INetworkPayload
    {
        public long selfPlayerId;
        public List<PlayerProfileInfo> arenaPlayerProfiles;

        public override string ToString()
        {
            return string.Format("SelfPlayerId: {0}, ArenaPlayerProfiles: {1}", selfPlayerId, arenaPlayerProfiles);
        }
    }

    [Serializable]
    public class ReceiptInstance
    {
        public long id;
        public long typeId;
        public Scripts.Common.Data.ItemData dictReceiptInfo;
    }
}
