/*
 * Holds one item instance as an id, an item type id and a value, and is serializable and
 * printable.
 */
using System;

namespace Scripts.Core.Game.Network.Dto
{
    [Serializable]
    public class ItemInstanceDto
    {
        public Int64 id;
        public Int64 typeId;
        public Int64 value;

        public override string ToString()
        {
            return string.Format("Id: {0}, TypeId: {1}, Value: {2}", id, typeId, value);
        }
    }
}
