/*
 * Dictionary helpers: Get returns null for a missing key instead of throwing, and Printify renders
 * entries as {k1 => v1;k2 => v2;} in enumeration order.
 */
using System.Collections.Generic;

namespace Game.Utils
{
	public static class DictionaryEntensions
	{
		public static U Get<T,U>(this Dictionary<T,U> dict, T key) where U : class
		{
			U value;

			dict.TryGetValue(key, out value);

			return value;
		}
		
		public static string Printify<T,TU>(this Dictionary<T,TU> dict)
		{
			string result = "{";
			foreach (var valuePair in dict)
			{
				result += $"{valuePair.Key} => {valuePair.Value};";
			}
			return result + "}";
		}
	}
}
