namespace Scripts.Common.Data
{
	/// <summary>
	/// Comparison of a receipt input: the counted value against the required one, named as the server sends it.
	/// </summary>
	public enum RECEIPT_OPERAND
	{
		EQ,
		GT,
		GTE,
		LT,
		LTE,
		NE
	}
}
