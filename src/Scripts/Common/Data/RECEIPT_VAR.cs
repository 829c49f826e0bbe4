/*
 * One receipt requirement: an entity type id, a comparison operand and a target value, parsed from
 * a dictionary. IsComplete asks the player data how many entities of that type exist and compares
 * that count to the value. Text in the numeric fields that cannot be parsed is read as 0.
 */
namespace Scripts.Common.Data
{
	using UnityEngine;
	using GameDevWare.Serialization;

	public class RECEIPT_VAR : MonoBehaviour
	{
		public string ExpressionType;
		public long TypeId;
		public RECEIPT_OPERAND Operand;
		public long Value;

		/// <summary>
		/// Returns false when there is no player data. The count excludes entities that are still
		/// being built, because GetEntityCount defaults withBuilding to false.
		/// </summary>
		public bool IsComplete(IPlayerData playerData)
		{
			if (playerData == null) {
				return false;
			}

			var typeCount = playerData.GetEntityCount(this.TypeId);
			return this.IsComplete(typeCount);
		}

		public void Setup(IndexedDictionary<string, object> dict)
		{
			this.ExpressionType = dict["expressionType"].ToString();
			// TryParse leaves 0 when the text is not numeric, so "x" gives a TypeId of 0.
			long.TryParse(dict["typeId"].ToString(), out this.TypeId);
			this.Operand = this.GetOperand(dict["operand"].ToString());
			long.TryParse(dict["value"].ToString(), out this.Value);
		}

		/// <summary>
		/// Example: with a value of 3 and a count of 3, GTE and LTE pass, while GT, LT and NE fail.
		/// An operand that none of the checks covers returns false.
		/// </summary>
		bool IsComplete(long typeCount)
		{
			if (this.Operand == RECEIPT_OPERAND.EQ && typeCount == this.Value) {
				return true;
			}
			if (this.Operand == RECEIPT_OPERAND.GT && typeCount > this.Value) {
				return true;
			}
			if (this.Operand == RECEIPT_OPERAND.GTE && typeCount >= this.Value) {
				return true;
			}
			if (this.Operand == RECEIPT_OPERAND.LT && typeCount < this.Value) {
				return true;
			}
			if (this.Operand == RECEIPT_OPERAND.LTE && typeCount <= this.Value) {
				return true;
			}
			if (this.Operand == RECEIPT_OPERAND.NE && typeCount != this.Value) {
				return true;
			}

			return false;
		}

		RECEIPT_OPERAND GetOperand(string sOper)
		{
			// Names must match the enum exactly; unknown text throws.
			return (RECEIPT_OPERAND)System.Enum.Parse(typeof(RECEIPT_OPERAND), sOper);
		}
	}
}
