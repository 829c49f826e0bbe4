/*
 * Payload with no fields, used by the getArenaInfo and readyToBattle requests and by the pong
 * handler.
 */
namespace Core.Game.Network.Common
{
    public class EmptyRequestPayload : INetworkPayload
    {
    }
}
