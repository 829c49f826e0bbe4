/*
 * Describes one arena player: id, fraction, name, avatar URL and receipt instances. ToString
 * leaves the receipts out.
 */
using System;
using System.Collections.Generic;
using Core.Game.Network.Arena.Handlers;

namespace Core.Game.Network.Common
{
    [Serializable]
    public class PlayerProfileInfo
    {
        public long playerId;
        public string fraction;
        public string playerName;
        public string avatarUrl;
        public List<ReceiptInstance> receipts;
        
        public override string ToString()
        {
            return string.Format("PlayerId: {0}, PlayerName: {1}, AvatarUrl: {2}, Fraction: {3}", playerId, playerName, avatarUrl, fraction);
        }
    }
}
