namespace Core.Game.Network.Common
{
    /// <summary>
    /// Marks a class as a request or response payload that travels MessagePack-encoded.
    /// </summary>
    public interface INetworkPayload
    {
    }
}
