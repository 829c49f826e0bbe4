/*
 * Describes one modifier: its type, a value made of inc and mul, the modifierTarget name and a
 * loose target payload. ToString prints the payload through Printify.
 */
using System;
using System.Collections.Generic;
using Game.Utils;
using Scripts.Common.Data;

namespace Scripts.Core.Game.Network.Dto
{
    [Serializable]
    public class ModifierDto
    {
        public string type;
        public ModifierValueDto value;
        public string modifierTarget;
        public Dictionary<String, Object> targetPayload;

        public override string ToString()
        {
            return string.Format("Type: {0}, Value: {1}, ModifierTarget: {2}, TargetPayload: {3}", type, value,
            modifierTarget, targetPayload.Printify());
        }
    }
}
