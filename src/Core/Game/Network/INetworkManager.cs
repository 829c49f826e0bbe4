using System;
using Core.Game.Network.Common;

namespace Core.Game.Network
{
    /// <summary>
    /// A game server connection: connects, sends requests with or without a reply callback, and
    /// hands named responses to the registered handlers.
    /// </summary>
    public interface INetworkManager
    {
        event Action<bool, string> OnConnectHandler;
        string Address { get; }
        int Port { get; }
        string Session { get; set; }
        IResponseHandler ResponseHandler { get; }
        void Connect();
        void Disconnect();

        void Send<TRq, TRs>(NetworkRequest<TRq> request, Action<string, long, TRs> callback)
            where TRq : INetworkPayload
            where TRs : INetworkPayload;

        void Send<T>(NetworkRequest<T> request) where T : INetworkPayload;
    }
}
