/*
 * Default condition component: Setup does nothing, FindByType and IsComplete return false, and
 * GetSubType returns empty. Subclasses override only the members they need.
 */
namespace Scripts.Common.Data
{
	using System.Collections.Generic;
	using UnityEngine;

	public class BaseCondition : MonoBehaviour
	{
		public virtual void Setup(Dictionary<string, object> inData)
		{

		}

		public virtual bool FindByType(string type)
		{
			return false;
		}

		public virtual string GetSubType()
		{
			return string.Empty;
		}

		public virtual bool IsComplete(IPlayerData playerData)
		{
			return false;
		}
	}
}
