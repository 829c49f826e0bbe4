/*
 * GetNowSeconds returns whole seconds from a fixed base date to the local DateTime.Now, truncated
 * into an int.
 */
using System;

namespace Scripts.Core.Helpers {
	public class DateTimeHelper {
		public static int GetNowSeconds() {
			DateTime JAN1_2013 = new DateTime(2013, 1, 1);
			TimeSpan BIAS = new TimeSpan(JAN1_2013.Ticks);
			return (int)(new TimeSpan(DateTime.Now.Ticks).TotalSeconds - BIAS.TotalSeconds);

		}
	}
}
