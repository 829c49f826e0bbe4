using System;
using Core.Game.Network.Common;

namespace Core.Game.Network.Clients
{
    /// <summary>
    /// A socket that sends and receives length-framed messages and reports opening, closing and
    /// errors.
    /// </summary>
    public interface INetworkClient
    {
        event Action<string> OnError;
        void Connect(string host, int port);
        void Close();
        void Send(byte[] data);
        void OnReceived(EventHandler<BytesEventArgs> action);
        void OnOpened(EventHandler action);
        void OnClosed(EventHandler action);
    }
}
