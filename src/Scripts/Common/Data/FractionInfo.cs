/*
 * Serializable record of one fraction's fields. It holds data only and has no logic.
 */
namespace Scripts.Common.Data
{
	using System;

	[Serializable]
	public class FractionInfo
	{
		public int id;
		public string alias;
		public string title;
		public string icon_color;
		public string icon_bw;
		public string icon_coin;
		public int enable;
		public int for_buy;
		public string buy_token;
		public float scale;
	}
}
