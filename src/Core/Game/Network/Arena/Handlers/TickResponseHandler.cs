/*
 * Accepts tick payloads with an empty body, so a received tick only updates the server time kept
 * by BaseHandler.
 */
using Core.Game.Network.Handlers;

namespace Core.Game.Network.Arena.Handlers
{
    public class TickResponseHandler : BaseHandler<TickResponsePayload>
    {
        public override void HandleResponse(string session, long timestamp, TickResponsePayload payload)
        {
        }
    }
}
