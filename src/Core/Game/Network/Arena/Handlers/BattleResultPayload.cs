/*
 * Carries a battle result as a nullable winner id, which ToString prints for logging.
 */
using Core.Game.Network.Common;
using UnityEngine.Scripting;

namespace Core.Game.Network.Arena.Handlers
{
    public class BattleResultPayload : INetworkPayload
    {
        public long? winnerId;

        public override string ToString()
        {
            return string.Format("winnerId: {0}", winnerId.ToString());
        }
    }
}
