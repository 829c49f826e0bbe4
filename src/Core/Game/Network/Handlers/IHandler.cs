using System;
using Core.Game.Network.Common;

namespace Core.Game.Network.Handlers
{
    /// <summary>
    /// Receives the payloads of one named response; GetPayloadType tells the reader what to decode.
    /// </summary>
    public interface IHandler
    {
        void Handle(string session, long timestamp, INetworkPayload payload);
        Type GetPayloadType();
    }
}
