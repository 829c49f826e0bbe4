/*
 * Uses the shared framing client over a TCP stream socket; this is the client ArenaServer creates.
 */
namespace Core.Game.Network.Clients
{
    public class TcpNetClient : BaseNetClient
    {
        public TcpNetClient() : base(
            System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp)
        {
        }
    }
}
