/*
 * Condition that also stores a resource type, read from the required "resourceType" entry after
 * the base condition has read its own fields.
 */
using System.Collections.Generic;

namespace Scripts.Common.Data
{
    public class ResourceCondition : BaseCondition
    {
        public string resourceType;

        public override void Setup(Dictionary<string, object> inData)
        {
            base.Setup(inData);
            resourceType = inData["resourceType"].ToString();
        }
    }
}
