/*
 * Handles a battle result by logging the winner id, after the base class has recorded the server
 * time.
 */
using Core.Game.Network.Handlers;
using UnityEngine;

namespace Core.Game.Network.Arena.Handlers
{
    public class EndBattleHandler : BaseHandler<BattleResultPayload>
    {
        public override void HandleResponse(string session, long timestamp, BattleResultPayload payload)
        {
            Debug.Log("Winner: " + payload.winnerId);
        }
    }
}
