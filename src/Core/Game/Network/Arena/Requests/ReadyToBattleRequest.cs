/*
 * Builds the readyToBattle request with an empty payload, so the message is only its header of id,
 * session and name.
 */
using Core.Game.Network.Common;

namespace Core.Game.Network.Arena.Requests
{
    public class ReadyToBattleRequest : NetworkRequest<EmptyRequestPayload>
    {
        public ReadyToBattleRequest() : base("readyToBattle")
        {
        }

        public override EmptyRequestPayload GetPayload()
        {
            return new EmptyRequestPayload();
        }
    }
}
