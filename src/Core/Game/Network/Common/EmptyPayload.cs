/*
 * Marks a payload that has no fields, for messages defined by their name alone.
 */
namespace Core.Game.Network.Common
{
    public class EmptyPayload : INetworkPayload
    {
    }
}
