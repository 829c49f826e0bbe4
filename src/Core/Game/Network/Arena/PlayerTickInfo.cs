/*
 * Pairs a player id with that player's resource quantity for one tick, printed compactly by
 * ToString.
 */
namespace Core.Game.Network.Arena
{
    public class PlayerTickInfo
    {
        public long playerId;
        public int resourceQuantity;

        public override string ToString()
        {
            return string.Format("Id: {0}, resQuantity: {1}", playerId, resourceQuantity);
        }
    }
}
