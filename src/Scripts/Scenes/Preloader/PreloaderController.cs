/*
 * Runs the preloader's start-up and picks the first scene. Half a second after Start, _Start sets
 * up analytics, player data, language and purchases, then begins server init with the user id.
 * OnServerInitHandler passes a successful result to OnGetCurArenaResponse. That method either
 * hands control to the tutorial, loads the lobby when no arena is active, or joins the active
 * arena and loads battle. Numbered show_preloader events mark the steps.
 */
using Adic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Core.Game.Network;
using Core.Game.Network.Arena.Handlers;
using Core.Game.Network.Meta;
using Core.Game.Network.Common;
using Core.Game.Network.Meta.Handlers;
using Scripts.Common;
using Scripts.Common.Data;
using Scripts.Common.Helpers;
using Scripts.Core.Common;
using Scripts.Core.Localizations;
using Scripts.CoreUnity.PatternRealizations.StateMachine;
using Scripts.Core.IAPWrapper;
using Scripts.Common.TutorialSystem;
using UnityEngine.Purchasing;
using GameAnalyticsSDK;

namespace Scripts.Scenes.Preloader
{
	public class PreloaderController : MonoBehaviour
	{
		[Inject]
		private IPurchaseSystem purchaseSystem;
		[Inject]
		private IServerConnectionWrapper serverConnectionWrapper;
		[Inject]
		private IGameData gameData;
		[Inject]
		private IPlayerData playerData;
		[Inject]
		private IMeTutorialAnalytics tutorialAnalytics;

		private string userId;

		private void Start()
		{
			this.Inject();
			// Invoke finds the method by its name string, so renaming _Start would silently break
			// start-up.
			Invoke("_Start", 0.5f);
		}

		private void _Start()
		{
			userId = CommonHelper.GetUserId();
			Debug.Log("UserID: " + userId);

			tutorialAnalytics.InitAndStart(Application.platform.ToString(), Application.version, Application.systemLanguage.ToString());

			GameAnalytics.Initialize();
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			AnalyticsWrapper.SetFBPrefix("fb_mobile_");
			// Any reachability other than a local area network, including none, is sent as
			// "3g/4g".
			AnalyticsWrapper.SendEvent ("internet_type", Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork ? "WiFi" : "3g/4g");

			AnalyticsWrapper.SendEvent ("show_preloader", "step", 1);
			playerData.Load ();



			// Russian, Ukrainian and Belarusian systems get Russian; every other language gets
			// English.
			SystemLanguage lang = SystemLanguage.English;
			if (Application.systemLanguage == SystemLanguage.Russian || Application.systemLanguage == SystemLanguage.Ukrainian || Application.systemLanguage == SystemLanguage.Belarusian)
				lang = SystemLanguage.Russian;
			MonoSingleton<LocalizationManager>.instance.SetCurrentLanguage(lang);
			// LocalizeText objects already in the scene are refreshed so they show the language
			// just set.
			LocalizeText[] localizeTexts = FindObjectsOfType<LocalizeText>();
			foreach (var txt in localizeTexts)
				txt.Refresh();

			AnalyticsWrapper.SendEvent ("show_preloader", "step", 2);


			ITutorial tutorial = FindObjectOfType<Tutorial> ();
			if (tutorial != null)
			{
				int actualTutState = tutorial.GetActualState ();
				// A tutorial in progress (state not -1) resets the stored user id and goes on with a
				// new one.
				if (actualTutState != -1)
				{
					CommonHelper.ResetUserId ();
					userId = CommonHelper.GetUserId ();
				}
			}
			AnalyticsWrapper.SendEvent ("show_preloader", "step", 3);


			purchaseSystem.Connect ();

			AnalyticsWrapper.SendEvent ("show_preloader", "step", 4);

			// The handler is added before Init so a reply raised during Init is still received.
			serverConnectionWrapper.OnInitHandler += OnServerInitHandler;
			serverConnectionWrapper.Init (userId);
		}

		private void OnLoadProductsHandler(bool success, Product[] products)
		{
			Debug.Log ("PreloaderController->OnLoadProductsHandler Success - " + success);
		}

		private void OnConnectHandler(bool success, string error)
		{
			AnalyticsWrapper.SendEvent ("show_preloader", "step", 1);
		}

		private void OnServerInitHandler(bool success, string error, GetCurrentArenaResponsePayload payload)
		{
			// Removed first so a later init event cannot run the routing again.
			serverConnectionWrapper.OnInitHandler -= OnServerInitHandler;
			AnalyticsWrapper.SendEvent ("show_preloader", "step", 5);
			// A failed connect comes with a null payload; ErrorMessageController shows its popup.
			if (!success)
				return;
			OnGetCurArenaResponse (payload);
		}

		/// <summary>
		/// When a tutorial exists and no arena is active, a true RestoreState lets the tutorial
		/// take over. When an arena is active, the tutorial is put in state 7 and nothing else runs
		/// here. With no tutorial, or a false RestoreState, the arena status chooses between the
		/// lobby and the battle.
		/// </summary>
		public void OnGetCurArenaResponse(GetCurrentArenaResponsePayload payload)
		{
			AnalyticsWrapper.SendEvent ("show_preloader", "step", 6);
			ITutorial tutorial = FindObjectOfType<Tutorial> ();
			if (tutorial != null)
			{
				if (payload.status == Constants.ARENA_STATUS_NOT_ACTIVE)
				{
					if (tutorial.RestoreState())
						return;

				} else {
					((IStateMachine)tutorial).SetState(7, this);
					return;
				}
			}


			AnalyticsWrapper.SendEvent ("show_preloader", "step", 7);
			if (payload.status == Constants.ARENA_STATUS_NOT_ACTIVE)
			{
				SceneManager.LoadSceneAsync("lobby");
				AnalyticsWrapper.SendEvent ("show_preloader", "step", 8);

			} else {
				AnalyticsWrapper.SendEvent ("show_preloader", "step", 9);
				// The fraction is set from the arena info before connecting, so player data
				// carries it when SetupArena runs.
				SetActualFraction (payload.arenaInfo);
				serverConnectionWrapper.OnConnectToArenaHandler += OnConnectToArenaHandler;
				serverConnectionWrapper.ConnectToArena (payload.token);
			}
		}

		private void OnConnectToArenaHandler(string session, GetArenaInfoResponsePayload payload)
		{
			AnalyticsWrapper.SendEvent ("show_preloader", "step", 10);
			// Removed once the first reply arrives; the session and arena payload then go into
			// player data before the battle scene loads.
			serverConnectionWrapper.OnConnectToArenaHandler -= OnConnectToArenaHandler;
			playerData.SetupArena (session, payload, gameData);
			SceneManager.LoadScene ("battle");
		}

		private void SetActualFraction(ArenaInfo arenaInfo)
		{
			// Finds the profile whose playerId matches selfPlayerId; when none matches, the error
			// is logged and CurrentFractionAlias keeps its old value.
			PlayerProfileInfo self = arenaInfo.arenaPlayerProfiles.Find ((_ppi) => {
				return (_ppi.playerId == arenaInfo.selfPlayerId);
			});
			if (self == null)
			{
				Debug.LogError ("Cannot find me player data in arenaInfo");
				return;
			}
			playerData.CurrentFractionAlias = self.fraction;
		}

		private void OnDestroy()
		{
			purchaseSystem.OnConnectHandler -= OnConnectHandler;
			purchaseSystem.OnLoadProductsHandler -= OnLoadProductsHandler;
		}
	}
}
