/*
 * Runs a length-framed socket connection. Connect resolves the host and opens the socket
 * asynchronously, and Send prefixes each message with a 4-byte length whose bytes are reversed
 * from host order. The receive loop rebuilds frames from arbitrary read boundaries and raises the
 * received callback once per complete frame. Framing state (expected length, bytes written, frame
 * buffer and partial header) is shared across reads, is changed under _locker while receiving, and
 * is reset by each Connect. The opened, closed and received callbacks are plain delegates set
 * through the On methods.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Core.Game.Network.Common;
using Core.Game.Network.Handlers;
using Game.Managers;
using Game.Utils;
using Scripts.Common.Data;
using UnityEngine;
using Object = System.Object;

namespace Core.Game.Network.Clients
{
    public abstract class BaseNetClient : INetworkClient
    {
        /// <summary>
        /// Receives the message from a failed connect or an invalid frame length. It starts with an
        /// empty handler, so it can be raised without a null check.
        /// </summary>
        public event Action<string> OnError = s => { };
        private readonly object _locker = new object();
        private Socket _clientSocket;
        private readonly System.Net.Sockets.SocketType _socketType;
        private readonly ProtocolType _protocolType;
        /// <summary>
        /// One 64 KiB buffer that every BeginReceive reuses, which is why each read is copied out
        /// before processing.
        /// </summary>
        private byte[] _recieveBuffer;
        /// <summary>
        /// Length of the frame being assembled; 0 means the next bytes start a new length header.
        /// </summary>
        private int _currentPacketLength = 0;
        /// <summary>
        /// Number of bytes of the current frame already copied into _currentBuffer.
        /// </summary>
        private int _currentWriteIdx = 0;
        private byte[] _currentBuffer = null;
        /// <summary>
        /// Holds fewer than 4 header bytes left at the end of a read, until the next read completes
        /// them.
        /// </summary>
        private byte[] _partialHeader = null;

        protected BaseNetClient(System.Net.Sockets.SocketType socketType, ProtocolType protocolType)
        {
            _socketType = socketType;
            _protocolType = protocolType;
        }

        public void Connect(string host, int port)
        {
            // Takes the first address DNS returns, whatever its family, and the socket below is
            // created for that family.
            var address = Dns.GetHostAddresses(host).First();
            var endPoint = new IPEndPoint(address, port);
            Debug.Log("Connect to " + address);
            _clientSocket = new Socket(endPoint.AddressFamily, _socketType, _protocolType);
            _recieveBuffer = new byte[1024 * 64];
            // A frame cut off by the last connection does not continue on this one.
            _currentPacketLength = 0;
            _currentWriteIdx = 0;
            _currentBuffer = null;
            _partialHeader = null;
            // Passes the socket as state so that OnOpen ends the connect on the same instance that
            // started it.
            _clientSocket.BeginConnect(endPoint, OnOpen, _clientSocket);
        }

        public void Close()
        {
            // Raises _closed itself, so every close through here, including one after a failed
            // send check or a bad frame length, reaches the closed handler.
            _clientSocket.Close();
            _closed(this, EventArgs.Empty);
        }

        public void Send(byte[] data)
        {
            // When the IsConnected helper reports the socket down, the message is dropped and the
            // connection closed instead.
            if (!_clientSocket.IsConnected())
            {
                Close();
                return;
            }
            var e = new SocketAsyncEventArgs();
            // An asynchronous send disposes its event args on completion. When SendAsync returns
            // false the send finished synchronously and Completed will not fire, so they are
            // disposed at once.
            e.Completed += (sender, args) => args.Dispose();
            var newData = new byte[data.Length + 4];
            // BitConverter uses host byte order, so reversing it gives big-endian on a
            // little-endian host: a 300-byte message gets the header 00 00 01 2C.
            var header = BitConverter.GetBytes(data.Length).Reverse().ToArray();
            Buffer.BlockCopy(header, 0, newData, 0, 4);
            Buffer.BlockCopy(data, 0, newData, 4, data.Length);
            e.SetBuffer(newData, 0, newData.Length);
            if (!_clientSocket.SendAsync(e))
                e.Dispose();
        }

        private EventHandler<BytesEventArgs> _received;
        private EventHandler _opened;
        private EventHandler _closed;

        public void OnReceived(EventHandler<BytesEventArgs> action)
        {
            // Removing before adding keeps a single subscription when the same handler is passed
            // again, as on a repeated Connect.
            _received -= action;
            _received += action;
        }

        public void OnOpened(EventHandler action)
        {
            _opened -= action;
            _opened += action;
        }

        public void OnClosed(EventHandler action)
        {
            _closed -= action;
            _closed += action;
        }

        private void OnOpen(IAsyncResult result)
        {
            try
            {
                var client = (Socket) result.AsyncState;
                client.EndConnect(result);
                // Reading is armed before the opened handlers run.
                _clientSocket.BeginReceive(_recieveBuffer, 0, _recieveBuffer.Length, 0, ReceiveCallback, null);
                _opened(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                OnError(e.Message);
                Debug.LogError(e.Message);
                // A failed connect is reported as a close, so _closed listeners see it too.
                _closed(this, EventArgs.Empty);
            }
        }

        private void ReceiveCallback(IAsyncResult result)
        {
            // Keeps changes to the framing state and the received callback from overlapping
            // between reads.
            lock (_locker)
            {
                int bytesReceived;
                try
                {
                    bytesReceived = _clientSocket.EndReceive(result);
                }
                catch (Exception e)
                {
                    // Closed here while the read was pending: Close has already reported it.
                    if (e is ObjectDisposedException || (e as SocketException)?.SocketErrorCode == SocketError.OperationAborted)
                        return;
                    // Reset by the peer: closed below, as when the peer closes.
                    bytesReceived = 0;
                }
                // A read of zero bytes is the peer's orderly shutdown.
                if (bytesReceived <= 0)
                {
                    Close();
                    return;
                }
                // Copied out because the next BeginReceive reuses _recieveBuffer and ProcessRecv
                // may keep these bytes as a partial header.
                var bytes = new byte[bytesReceived];
                Buffer.BlockCopy(_recieveBuffer, 0, bytes, 0, bytesReceived);
                ProcessRecv(bytes);
                // ProcessRecv may have closed the socket on a negative length, and then no further
                // read is started.
                if (!_clientSocket.Connected)
                    return;
                _clientSocket.BeginReceive(_recieveBuffer, 0, _recieveBuffer.Length, 0, ReceiveCallback, null);
            }
        }

        /// <summary>
        /// Consumes one read: it starts or continues the current frame, raises _received when the
        /// frame is complete, and recurses on leftover bytes. So one read can yield several frames,
        /// and one frame can span several reads.
        /// </summary>
        private void ProcessRecv(byte[] packet)
        {
            int copyFrom = 0;
            int copySize;
            if (_currentPacketLength == 0)
            {
                // A length header split across reads waits for its remaining bytes.
                if (_partialHeader != null)
                {
                    packet = _partialHeader.Concat(packet).ToArray();
                    _partialHeader = null;
                }
                if (packet.Length < 4)
                {
                    _partialHeader = packet;
                    return;
                }
                // Reads the header in host order and reverses its bytes, which on a little-endian
                // host decodes big-endian: 00 00 00 10 becomes 16.
                int bigEndianInt = BitConverter.ToInt32(packet, 0);
                _currentPacketLength =
                    BitConverter.ToInt32(BitConverter.GetBytes(bigEndianInt).Reverse().ToArray(), 0);
                // A negative length cannot be framed, so the state is cleared and the connection
                // closed rather than waiting for bytes that cannot be counted.
                if (_currentPacketLength < 0)
                {
                    _currentPacketLength = 0;
                    _currentWriteIdx = 0;
                    _currentBuffer = null;
                    OnError("Invalid packet length");
                    Debug.LogError("Invalid packet length");
                    Close();
                    return;
                }
                // The buffer starts no larger than the read buffer and grows as bytes arrive, so a
                // large declared length is not allocated all at once.
                _currentBuffer = new byte[Math.Min(_currentPacketLength, _recieveBuffer.Length)];
                copyFrom = 4;
                // A length of 0 gives copySize 0 and a write index already equal to the length, so
                // an empty frame is raised at once.
                copySize = Math.Min(_currentPacketLength, packet.Length - 4);
            }
            else
            {
                copySize = Math.Min(_currentPacketLength - _currentWriteIdx, packet.Length);
            }

            // Growth doubles the buffer, capped at the declared length: for a 200000-byte frame
            // the 65536-byte buffer grows to 131072, then to 200000.
            if (_currentWriteIdx + copySize > _currentBuffer.Length)
            {
                Array.Resize(ref _currentBuffer,
                    Math.Min(_currentPacketLength, Math.Max(_currentBuffer.Length * 2, _currentWriteIdx + copySize)));
            }

            Buffer.BlockCopy(packet, copyFrom, _currentBuffer, _currentWriteIdx, copySize);
            _currentWriteIdx += copySize;
            if (_currentWriteIdx != _currentPacketLength)
            {
                return;
            }

            byte[] recvTail = null;
            // Bytes past the end of this frame belong to the next one, so they are set aside
            // before the state is reset.
            if (packet.Length > (copyFrom + copySize))
            {
                recvTail = new byte[packet.Length - copyFrom - copySize];
                Buffer.BlockCopy(packet, copyFrom + copySize, recvTail, 0, recvTail.Length);
            }

            packet = _currentBuffer;
            _currentBuffer = null;
            _currentWriteIdx = 0;
            // The state is reset before _received runs, so the handler and the recursive call
            // below both start from a clean header state.
            _currentPacketLength = 0;

            _received(this, new BytesEventArgs(packet));
            if (recvTail != null)
            {
                // The tail may hold further whole frames, part of one, or fewer than 4 header
                // bytes, and the branches above handle each case.
                ProcessRecv(recvTail);
            }
        }
    }
}
