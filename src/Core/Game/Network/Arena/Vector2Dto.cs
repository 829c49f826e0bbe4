/*
 * Holds a two-dimensional point in doubles, as used for an actor's lookAt, with a log-friendly
 * ToString.
 */
namespace Core.Game.Network.Arena
{
    public class Vector2Dto
    {
        public double x;
        public double y;

        public override string ToString()
        {
            return string.Format("X: {0}, Y: {1}", x, y);
        }
    }
}
