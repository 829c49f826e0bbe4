/*
 * Runs the lobby part of the tutorial that leads into the second tutorial battle. OnStartState
 * either starts the phase_2 battle at once, when its first argument is 2, or waits for the active
 * scene to become the lobby. In that case the scene handler runs a coroutine that saves progress,
 * shows two mascot prompts and leaves only the red battle button usable. Pressing that button
 * starts the same phase_2 battle through StartSecondTutorialBattle, so both paths end there.
 */
using UnityEngine;
using System.Collections;
using Scripts.Common.Helpers;
using Scripts.Scenes.Lobby;
using Scripts.Core.GUI;
using Scripts.Scenes.Battle.GUI;
using Scripts.Scenes.Battle;
using Scripts.Scenes.Battle.Views;
using UnityEngine.UI;
using System.Collections.Generic;
using Scripts.Scenes.Preloader;

namespace Scripts.Common.TutorialSystem
{
    public class State04_GoToLobbyAndStartBattleAgain : TutorialBaseState
    {
        /// <summary>
        /// Prompt prefabs in display order: index 0 is dismissed by clicking it, and index 1 stays
        /// up until the red battle button is pressed.
        /// </summary>
        [SerializeField]
        private GameObject[] mascotPhrasePrefabs;

        public State04_GoToLobbyAndStartBattleAgain()
        {
        }

        public override void OnStartState(CoreUnity.PatternRealizations.StateMachine.IStateMachine stateMachine, params object[] args)
        {
            base.OnStartState(stateMachine, args);

            if (args != null && args.Length > 0)
            {
                // The first argument must be a boxed int, or the cast throws. Any value other than
                // 2, or no arguments at all, falls through to waiting for the lobby scene.
                int id = (int)args[0];
                if (id == 2)
                {
                    StartSecondTutorialBattle();
                    return;
                }
            }

            UnityEngine.SceneManagement.SceneManager.activeSceneChanged += onActiveSceneChanged;
        }

        public override void OnEndState()
        {
            base.OnEndState();
            // Removing a handler that was never added, or was already removed by
            // onActiveSceneChanged, does nothing, so this matters only when the state ends before
            // the lobby loads.
            UnityEngine.SceneManagement.SceneManager.activeSceneChanged -= onActiveSceneChanged;
        }

        private IEnumerator _ShowLobbyMascots()
        {
            (stateMachine as Tutorial).SaveState(1);
            yield return new WaitForSeconds(0.5f);

            // Every faction view found in the lobby is disabled before the first prompt, and
            // nothing in this state enables them again.
            FractionView[] fractionViews = FindObjectsOfType<FractionView>();
            foreach (FractionView view in fractionViews)
            {
                view.enabled = false;
            }

            var canvasGUIRoot = GameObject.Find("CanvasMainGUI").transform;

            AnalyticsWrapper.SendEvent("tutorial", "step", 8);
            GameObject mascotObj = Instantiate(mascotPhrasePrefabs[0]);
            CommonHelper.SetupTutorialMascot(mascotObj, canvasGUIRoot, false);

            bool moveNext = false;
            mascotObj.GetComponent<Button>().onClick.AddListener(() => { moveNext = true; });
            while (!moveNext)
            {
                yield return null;
            }
            DestroyObject(mascotObj);

            yield return new WaitForSeconds(0.5f);

            var selContr = GameObject.FindObjectOfType<BattleModeSelectorController>();
            if (selContr != null)
            {
                selContr.OnPressedMode(4);
            }

            AnalyticsWrapper.SendEvent("tutorial", "step", 9);
            mascotObj = Instantiate(mascotPhrasePrefabs[1]);
            CommonHelper.SetupTutorialMascot(mascotObj, canvasGUIRoot, false);

            moveNext = false;

            // Disables every Button found, including the one on the prompt just created, so
            // Button_BattleRed, re-enabled below, is the only one left usable.
            Button[] buttons = GameObject.FindObjectsOfType<Button>();
            foreach (Button b in buttons)
            {
                b.interactable = false;
            }
            GameObject.Find("Button_BattleRed").GetComponent<UnityEngine.UI.Button>().interactable = true;
            GameObject.Find("Button_BattleRed").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                var v = FindObjectOfType<LobbyController>();
                if (v != null)
                {
                    v.ShowWaitFightButtonsState(true, true);
                }

                // The wait-fight buttons are shown before the battle is requested. moveNext is set
                // last, so the prompt is destroyed the next time the coroutine resumes.
                StartSecondTutorialBattle();
                moveNext = true;
            });

            while (!moveNext)
            {
                yield return null;
            }

            DestroyObject(mascotObj);
        }

        private void StartSecondTutorialBattle()
        {
            MonoInjectionExtension.Inject(this);
            StartTutorialBattle("phase_2");
        }

        private void onActiveSceneChanged(UnityEngine.SceneManagement.Scene old, UnityEngine.SceneManagement.Scene _new)
        {
            // The name is lowercased, so any capitalisation of "lobby" matches. The handler
            // unsubscribes before starting the coroutine, so later lobby loads don't start the
            // walkthrough again.
            if (_new.name.ToLower() == "lobby")
            {
                UnityEngine.SceneManagement.SceneManager.activeSceneChanged -= onActiveSceneChanged;
                StartCoroutine(_ShowLobbyMascots());
            }
        }
    }
}
