/*
 * Holds one parsed modifier: its type text plus integer inc and mul values read from a nested
 * value dictionary.
 */
namespace Scripts.Common.Data
{
	using UnityEngine;
	using GameDevWare.Serialization;

	public class MOD : MonoBehaviour
	{
		public string Type;
		public int ValueInc;
		public int ValueMul;

		public void Setup(IndexedDictionary<string, object> dict)
		{
			// Throws if value is not an IndexedDictionary. int.Parse also throws on non-integer
			// text, such as "1.5".
			IndexedDictionary<string, object> d = (IndexedDictionary<string, object>)dict["value"];
			ValueInc = int.Parse(d["inc"].ToString());
			ValueMul = int.Parse(d["mul"].ToString());
			Type = dict["type"].ToString();
		}
	}
}
