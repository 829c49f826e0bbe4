/*
 * Request named "getCurrentArena" that carries no data; every GetPayload call returns a new empty
 * payload.
 */
using Core.Game.Network.Common;

namespace Core.Game.Network.Meta.Requests
{
    public class GetCurrentArenaRequest : NetworkRequest<EmptyRequestPayload>
    {
        public GetCurrentArenaRequest() : base("getCurrentArena")
        { }

        public override EmptyRequestPayload GetPayload()
        {
            return new EmptyRequestPayload();
        }
    }
}
