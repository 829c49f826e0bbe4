/*
 * Expression condition: it reads nothing beyond the base, never matches a type lookup, and reports
 * an empty subtype.
 */
namespace Scripts.Common.Data
{
	using System.Collections.Generic;

	public class ExpressionCondition : BaseCondition
	{
		public override void Setup(Dictionary<string, object> inData)
		{
			base.Setup(inData);
		}

		public override bool FindByType(string type)
		{
			return false;
		}

		public override string GetSubType()
		{
			return string.Empty;
		}
	}
}
