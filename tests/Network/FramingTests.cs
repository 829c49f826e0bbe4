using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Core.Game.Network.Clients;
using Tests.Support;
using Xunit;

namespace Tests.Network
{
    public class FramingTests : EngineTest
    {
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly List<byte[]> received = new List<byte[]>();
        readonly TcpNetClient client = new TcpNetClient();
        bool closed;
        Socket peer;

        public FramingTests()
        {
            listener.Start();
            client.OnReceived((s, e) => { lock (received) received.Add(e.Message); });
            client.OnOpened((s, e) => { });
            client.OnClosed((s, e) => closed = true);
            client.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            peer = listener.AcceptSocket();
            peer.NoDelay = true;
        }

        static byte[] Frame(params byte[] body)
        {
            return BitConverter.GetBytes(body.Length).Reverse().Concat(body).ToArray();
        }

        void SendInParts(params byte[][] parts)
        {
            foreach (var part in parts)
            {
                peer.Send(part);
                Thread.Sleep(100);
            }
        }

        bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(20);
            return condition();
        }

        // The length header itself split too.
        [Fact]
        public void PacketSplitOverReadsArrivesWhole()
        {
            byte[] frame = Frame(1, 2, 3, 4, 5, 6, 7, 8);
            SendInParts(frame.Take(2).ToArray(), frame.Skip(2).Take(7).ToArray(), frame.Skip(9).ToArray());

            Assert.True(WaitFor(() => received.Count == 1));
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, received[0]);
        }

        [Fact]
        public void TwoPacketsInOneReadArriveSeparately()
        {
            peer.Send(Frame(1, 2, 3).Concat(Frame(9, 8)).ToArray());

            Assert.True(WaitFor(() => received.Count == 2));
            Assert.Equal(new byte[] { 1, 2, 3 }, received[0]);
            Assert.Equal(new byte[] { 9, 8 }, received[1]);
        }

        [Fact]
        public void NegativeLengthClosesTheClient()
        {
            peer.Send(new byte[] { 0xFF, 0xFF, 0xFF, 0xF0, 1, 2 });

            Assert.True(WaitFor(() => closed));
            Assert.Empty(received);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PeerClosingOrResettingClosesTheClient(bool reset)
        {
            if (reset)
                peer.LingerState = new LingerOption(true, 0);
            peer.Close();

            Assert.True(WaitFor(() => closed));
        }

        // The connection drops in the middle of a frame and the client connects again.
        [Fact]
        public void FrameCutOffByAClosedConnectionDoesNotRunIntoTheNext()
        {
            peer.Send(Frame(1, 2, 3, 4).Take(6).ToArray());
            Thread.Sleep(100);
            peer.Close();
            Assert.True(WaitFor(() => closed));

            client.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            peer = listener.AcceptSocket();
            peer.Send(Frame(9, 8));
            Assert.True(WaitFor(() => received.Count == 1));
            Assert.Equal(new byte[] { 9, 8 }, received[0]);
        }

        public override void Dispose()
        {
            peer.Close();
            listener.Stop();
            base.Dispose();
        }
    }
}
