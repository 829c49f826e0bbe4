/*
 * Builds the getArenaInfo request with an empty payload, so only the request name and id say what
 * is being asked.
 */
using Core.Game.Network.Common;

namespace Core.Game.Network.Arena.Requests
{
    public class GetArenaInfoRequest : NetworkRequest<EmptyRequestPayload>
    {
        public GetArenaInfoRequest() : base("getArenaInfo")
        {
        }

        public override EmptyRequestPayload GetPayload()
        {
            return new EmptyRequestPayload();
        }
    }
}
