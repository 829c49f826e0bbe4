/*
 * Building condition: it parses props through PropsCondition, then adds a building type and a list
 * of receipt ids. A lookup by type matches when the type equals the building type, and the
 * building type also serves as the subtype.
 */
namespace Scripts.Common.Data
{
	using System.Collections.Generic;
	using Scripts.Common.Helpers;

	public class BuildingCondition : PropsCondition
	{
		public string buildingType;
		public long[] produceReceipts;

		public override void Setup(Dictionary<string, object> inData)
		{
			base.Setup(inData);

			// Throws if the payload has no buildingType entry.
			this.buildingType = inData[Constants.CONDITION_VALUES_KEY_BUILDING_TYPE].ToString();

			var ar = CommonHelper.GetDictValue<List<object>>(Constants.CONDITION_VALUES_KEY_PRODUCE_RECEIPTS, inData);
			this.produceReceipts = new long[ar.Count];
			for (int i = 0; i < this.produceReceipts.Length; i++) {
				// Each entry is turned into text and parsed, so a boxed 7 or the text "7" both
				// become 7L. Non-numeric text throws.
				this.produceReceipts[i] = long.Parse(ar[i].ToString());
			}
		}

		public override bool FindByType(string type)
		{
			return this.buildingType == type;
		}

		public override string GetSubType()
		{
			return this.buildingType;
		}
	}
}
