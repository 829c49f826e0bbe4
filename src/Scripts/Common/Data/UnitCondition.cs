/*
 * Condition for units that adds nothing to PropsCondition; CommonHelper.GetAlias casts the
 * conditions of UNIT items to this type.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Scripts.Common.Data
{
    public class UnitCondition : PropsCondition
    {
        public override void Setup(Dictionary<string,object> inData)
        {
            base.Setup(inData);
        }
    }
}
