/*
 * Holds a modifier's value as the two integers inc and mul.
 */
namespace Scripts.Core.Game.Network.Dto
{
    public class ModifierValueDto
    {
        public int inc;
        public int mul;
    }
}
