namespace Scripts.Common
{
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.Analytics;
	using GameAnalyticsSDK;
	using Scripts.Common.TutorialSystem;

	/// <summary>
	/// Fans one event out to the Facebook, GameAnalytics and Unity Analytics trackers; only the
	/// Facebook name gets the prefix.
	/// </summary>
	public class AnalyticsWrapper : MonoBehaviour
	{
		/// <summary>
		/// Looked up lazily on the first "tutorial" or completion event and cached for every later
		/// call.
		/// </summary>
		static IMeTutorialAnalytics meTutorialAnalytics;
		static string fbPrefix = string.Empty;

		/// <summary>
		/// Установка префикса для фейсбуковского трекера.
		/// </summary>
		/// <param name="p">
		/// P - префикс.
		/// </param>
		public static void SetFBPrefix(string p)
		{
			fbPrefix = p;
		}

		/// <summary>
		/// Sends the event.
		/// </summary>
		/// <param name="evName">Название события.</param>
		/// <param name="prmName">Роль значения.</param>
		public static void SendEvent(string evName, string prmName)
		{
			// Passes -1, the same value the other overload treats as "no numeric value".
			FacebookWrapper.SendEvent(fbPrefix + evName, prmName, -1);
			GameAnalytics.NewDesignEvent(evName + ":" + prmName);
			Analytics.CustomEvent(evName);
		}

		/// <summary>
		/// Sends the event.
		/// </summary>
		/// <param name="evName">Название события</param>
		/// <param name="prmName">Роль числового значения.</param>
		/// <param name="evSuccessValue">Числовое значение или свойство.</param>
		public static void SendEvent(string evName, string prmName = "", int evSuccessValue = -1)
		{
			FacebookWrapper.SendEvent(fbPrefix + evName, prmName, evSuccessValue);

			// -1 means no value; any other value is zero-padded to three digits, e.g. 7 gives
			// "007", so progression names sort by step.
			var prm = prmName + (evSuccessValue == -1 ? string.Empty : string.Format("{0:000}", evSuccessValue));
			if (evName == "tutorial") {
				// Step 0 is what marks the start of the tutorial for Unity Analytics.
				if (evSuccessValue == 0) {
					AnalyticsEvent.TutorialStart();
				}

				if (meTutorialAnalytics == null) {
					meTutorialAnalytics = FindObjectOfType<MeTutorialAnalytics>();
				}

				meTutorialAnalytics.AddTutorialStep(evSuccessValue);
				AnalyticsEvent.TutorialStep(evSuccessValue);
				GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, evName + "_" + prm);
			}
			else if (evName == "fb_mobile_tutorial_completion") {
				if (meTutorialAnalytics == null) {
					meTutorialAnalytics = FindObjectOfType<MeTutorialAnalytics>();
				}

				meTutorialAnalytics.TutorialComplete();
				AnalyticsEvent.TutorialComplete();
				GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "tutorial");
			}
			else {
				// An empty parameter name sends the event without a parameter dictionary.
				if (prmName == string.Empty) {
					Analytics.CustomEvent(evName);
				} else {
					var d = new Dictionary<string, object> {
						{ prmName, evSuccessValue }
					};
					Analytics.CustomEvent(evName, d);
				}
				GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, evName + "_" + prm);
			}

			string ss = "AnalyticsWrapper->SendEvent(" + evName;
			if (prmName == string.Empty) {
				ss += ");";
			} else {
				ss += ", " + prmName + " = " + evSuccessValue + ");";
			}
			Debug.Log(ss);
		}
	}
}
