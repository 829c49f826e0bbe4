/*
 * Component for one dictionary item, filled from a server item by Setup. When the item carries a
 * type payload, Setup adds a condition component to the same object, chosen by the item's Type,
 * and passes the payload to it. SubType is read from that condition, or empty when there is none.
 */
namespace Scripts.Common.Data
{
	using System.Collections.Generic;
	using UnityEngine;
	using Helpers;
	using Scripts.Core.Game.Network.Dto;

	public class ItemData : MonoBehaviour
	{
		public long Id;
		public string Name;
		public string Type;
		public string SubType {
			get {
				return GetSubType();
			}
		}
		public BaseCondition Condition;

		/// <summary>
		/// Setup the specified inData.
		/// </summary>
		/// <param name="inData">, Data.</param>
		public void Setup(ItemDto inData)
		{
			this.Id = inData.id;
			this.Name = inData.name;
			this.Type = inData.type;
			this.gameObject.name = this.Name;
			// With an empty payload, Condition stays null, SubType is empty and
			// GameData.FindItem(condType, dtoType) skips this item.
			if (inData.typePayload.Count > 0) {
				this.Condition = this.CreateCondition(this.Type, inData.typePayload);
			}
		}

		string GetSubType()
		{
			if (this.Condition == null) {
				return string.Empty;
			}

			return this.Condition.GetSubType();
		}

		BaseCondition CreateCondition(string type, Dictionary<string, object> condData)
		{
			BaseCondition cond = null;

			// The condition component is added to this item's own GameObject, and its Setup
			// receives the whole type payload.
			cond = this.CreateConditionClass(this.gameObject, type);
			cond.Setup(condData);

			return cond;
		}

		/// <summary>
		/// Unknown types get a BaseCondition, whose FindByType is always false, so type lookups
		/// never match such items.
		/// </summary>
		BaseCondition CreateConditionClass(GameObject obj, string type)
		{
			if (type == Constants.CONDITION_TYPE_RESOURCE) {
				return obj.AddComponent<ResourceCondition>();
			} else if (type == Constants.CONDITION_TYPE_KNOWLEDGE) {
				return obj.AddComponent<KnowledgeCondition>();
			} else if (type == Constants.CONDITION_TYPE_UNIT) {
				return obj.AddComponent<UnitCondition>();
			} else if (type == Constants.CONDITION_TYPE_RECEIPT) {
				return obj.AddComponent<ReceiptCondition>();
			} else if (type == Constants.CONDITION_TYPE_BUILDING) {
				return obj.AddComponent<BuildingCondition>();
			} else if (type == Constants.CONDITION_TYPE_EXPRESSION) {
				return obj.AddComponent<ExpressionCondition>();
			} else {
				return obj.AddComponent<BaseCondition>();
			}
		}
	}
}
