namespace Scripts.Common
{
	using System.Collections.Generic; 
	using UnityEngine;

	/// <summary>
	/// Builds the parameter dictionary but sends nothing with it.
	/// </summary>
	public class AppMetricaWrapper : MonoBehaviour
	{
		/// <summary>
		/// Sends the event.
		/// </summary>
		/// <param name="evName">Имя события.</param>
		/// <param name="prmName">Наименование параметра.</param>
		/// <param name="evSuccessValue">Value параметра.</param>
		public static void SendEvent(string evName, string prmName = "", int evSuccessValue = -1)
		{
			var res = new Dictionary<string, object>();
			// The value is stored only when a parameter name is given.
			if (prmName != string.Empty) {
				res[prmName] = evSuccessValue;
			}
		}

	}
}
