/*
 * Uses the shared framing client over a UDP datagram socket instead of a stream.
 */
using System.Net.Sockets;

namespace Core.Game.Network.Clients
{
    public class UdpNetClient : BaseNetClient
    {
        public UdpNetClient() : base(SocketType.Dgram, ProtocolType.Udp)
        {
        }
    }
}
