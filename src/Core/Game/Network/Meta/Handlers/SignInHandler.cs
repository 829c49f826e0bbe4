/*
 * Logs the session id from a sign-in response and does not store the session itself.
 */
using Core.Game.Network.Common;
using Core.Game.Network.Handlers;
using UnityEngine;

namespace Core.Game.Network.Meta.Handlers
{
    public class SignInHandler : BaseHandler<SignInResponsePayload>
    {
        public override void HandleResponse(string session, long timestamp, SignInResponsePayload payload)
        {
            Debug.Log("Set session: " + payload.sessionId);
        }
    }
}
