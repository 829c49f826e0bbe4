/*
 * Carries an ip, a port and a token for a ticket response; ToString prints all three, token
 * included.
 */
using Core.Game.Network.Common;

namespace Core.Game.Network.Meta.Handlers
{
    public class CreateTicketResponsePayload : INetworkPayload
    {
        public string ip;
        public int port;
        public string token;

        public override string ToString()
        {
            return string.Format("Ip: {0}, Port: {1}, Token: {2}", ip, port, token);
        }
    }
}
