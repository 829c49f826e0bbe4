/*
 * Handles the arena info response, which ArenaServer registers under getArenaInfoResponse, by
 * logging the payload after the base class syncs the server time.
 */
using Core.Game.Network.Handlers;
using UnityEngine;

namespace Core.Game.Network.Arena.Handlers
{
    public class GetArenaInfoResponseHandler : BaseHandler<GetArenaInfoResponsePayload>
    {
        public override void HandleResponse(string session, long timestamp, GetArenaInfoResponsePayload payload)
        {
            Debug.Log("Get arena info: " + payload);
        }
    }
}
