/*
 * Defines one item as an id, a name, a type and a type-specific payload of named values. ToString
 * prints the payload through Printify.
 */
using System;
using System.Collections.Generic;
using Game.Utils;

namespace Scripts.Core.Game.Network.Dto
{
    public class ItemDto
    {
        public Int64 id;
        public String name;
        public String type;
        public Dictionary<String, Object> typePayload;

        public override string ToString()
        {
            return string.Format("Id: {0}, Name: {1}, Type: {2}, TypePayload: {3}", id, name, type, typePayload.Printify());
        }
    }
}
