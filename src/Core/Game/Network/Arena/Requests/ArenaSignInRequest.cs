/*
 * Builds the signIn request; its payload copies the Token property into the token field when the
 * request is sent. The payload's ToString prints the token, so ArenaServer's request log shows it
 * when ShowLogs is on.
 */
using Core.Game.Network.Common;

namespace Core.Game.Network.Arena.Requests
{
    public class ArenaSignInRequest : NetworkRequest<ArenaSignInRequestPayload>
    {
        public ArenaSignInRequest() : base("signIn")
        {
        }

        public string Token { get; set; }

        public override ArenaSignInRequestPayload GetPayload()
        {
            return new ArenaSignInRequestPayload {token = Token};
        }
    }

    public class ArenaSignInRequestPayload : INetworkPayload
    {
        public string token;

        public override string ToString()
        {
            return string.Format("Token: {0}", token);
        }
    }
}
