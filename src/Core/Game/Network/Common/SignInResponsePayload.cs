/*
 * Carries the session id returned on sign-in, which SignInHandler logs.
 */
namespace Core.Game.Network.Common
{
    public class SignInResponsePayload : INetworkPayload
    {
        public string sessionId;

        public override string ToString()
        {
            return string.Format("SessionId: {0}", sessionId);
        }
    }
}
