/*
 * Handles a pong with an empty body, so its only effect is the server time sync in BaseHandler.
 */
using Core.Game.Network.Common;
using Core.Game.Network.Handlers;

namespace Core.Game.Network.Meta.Handlers
{
    public class PongHandler : BaseHandler<EmptyRequestPayload>
    {
        public override void HandleResponse(string session, long timestamp, EmptyRequestPayload payload)
        {
        }
    }
}
