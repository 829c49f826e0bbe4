/*
 * Runs the last tutorial part in the lobby after the second battle, then removes the tutorial.
 * When the lobby becomes active, the scene handler starts _ShowAfterBattle2Mascots. That coroutine
 * unsubscribes, saves progress 3 and walks four prompts, analytics steps 18 to 21: a click prompt,
 * a timed prompt that presses the mode selector, a wait for mode 0 to be chosen and a wait for the
 * red battle button. It then sends the completion event, saves -1 and destroys the tutorial's
 * object and this state's parent.
 */
using UnityEngine;
using System.Collections;
using Scripts.Common.Helpers;
using UnityEngine.UI;
using Scripts.Scenes.Lobby;
using Scripts.Scenes.Preloader;

namespace Scripts.Common.TutorialSystem
{
    public class State06_LobbyAfterBattle2 : CoreUnity.PatternRealizations.StateMachine.BaseStateMachineState
    {
        [SerializeField]
        private GameObject[] mascotPhrasePrefabs;

        /// <summary>
        /// Holds the running walkthrough coroutine; it is set back to null when the walkthrough
        /// reaches its end.
        /// </summary>
        private Coroutine coroutine;

        public State06_LobbyAfterBattle2()
        {
        }

        public override void OnStartState(CoreUnity.PatternRealizations.StateMachine.IStateMachine stateMachine, params object[] args)
        {
            base.OnStartState(stateMachine, args);

            UnityEngine.SceneManagement.SceneManager.activeSceneChanged += onActiveSceneChanged;
        }

        public override void OnEndState()
        {
            base.OnEndState();
        }

        private IEnumerator _ShowAfterBattle2Mascots()
        {
            // The scene handler is removed here, at the coroutine's start; OnEndState doesn't
            // remove it.
            UnityEngine.SceneManagement.SceneManager.activeSceneChanged -= onActiveSceneChanged;

            (stateMachine as Tutorial).SaveState(3);
            yield return new WaitForSeconds(1);

            FractionView[] fractionViews = FindObjectsOfType<FractionView>();
            foreach (FractionView view in fractionViews)
            {
                view.enabled = false;
            }

            var canvasGUIRoot = GameObject.Find("CanvasMainGUI").transform;

            AnalyticsWrapper.SendEvent("tutorial", "step", 18);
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

            // Every button is made non-interactable except those whose name starts with
            // ButtonMode, which are left as they were.
            Button[] buttons = GameObject.FindObjectsOfType<Button>();
            foreach (Button b in buttons)
            {
                if (b.name.StartsWith("ButtonMode"))
                {
                    continue;
                }
                b.interactable = false;
            }

            var modeSelector = GameObject.FindObjectOfType<BattleModeSelectorController>();

            AnalyticsWrapper.SendEvent("tutorial", "step", 19);
            mascotObj = Instantiate(mascotPhrasePrefabs[1]);
            CommonHelper.SetupTutorialMascot(mascotObj, canvasGUIRoot, false);

            // The step-19 prompt stays up for a fixed 2 seconds, with no click needed, before the
            // selector's selected-mode press is triggered from code.
            yield return new WaitForSeconds(2);

            modeSelector.OnPressedSelected();

            // Buttons are found again after the press. The loop after this one then leaves
            // ButtonModePVP as the only interactable button among those found.
            buttons = GameObject.FindObjectsOfType<Button>();
            foreach (Button b in buttons)
            {
                if (b.name.StartsWith("ButtonMode"))
                {
                    continue;
                }
                b.interactable = false;
            }

            foreach (Button b in buttons)
            {
                if (b.name == "ButtonModePVP")
                {
                    b.interactable = true;
                }
                else
                {
                    b.interactable = false;
                }
            }

            DestroyObject(mascotObj);
            yield return new WaitForSeconds(0.5f);

            AnalyticsWrapper.SendEvent("tutorial", "step", 20);
            mascotObj = Instantiate(mascotPhrasePrefabs[2]);
            CommonHelper.SetupTutorialMascot(mascotObj, canvasGUIRoot, false);

            moveNext = false;
            // Only a selection of mode 0 advances; any other selection leaves the prompt up.
            modeSelector.OnSelectMode += (mode) =>
            {
                if(mode == 0)
                {
                    moveNext = true;
                }
            };

            while (!moveNext)
            {
                yield return null;
            }
            DestroyObject(mascotObj);
            yield return new WaitForSeconds(0.5f);

            AnalyticsWrapper.SendEvent("tutorial", "step", 21);
            mascotObj = Instantiate(mascotPhrasePrefabs[3]);
            CommonHelper.SetupTutorialMascot(mascotObj, canvasGUIRoot, false);

            // Every button, the mode buttons included, is disabled here, and only Button_BattleRed
            // is turned back on below.
            buttons = GameObject.FindObjectsOfType<Button>();
            foreach (Button b in buttons)
            {
                b.interactable = false;
            }

            moveNext = false;
            GameObject.Find("Button_BattleRed").GetComponent<UnityEngine.UI.Button>().interactable = true;
            GameObject.Find("Button_BattleRed").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                moveNext = true;
            });

            while (!moveNext)
            {
                yield return null;
            }
            DestroyObject(mascotObj);

            yield return new WaitForSeconds(0.5f);

            // Completion is reported with an empty label and -1, and then progress is saved as -1.
            AnalyticsWrapper.SendEvent("fb_mobile_tutorial_completion", string.Empty, -1);

            (stateMachine as Tutorial).SaveState(-1);

            // Destroying the tutorial's object and this state's parent removes the tutorial;
            // coroutine is cleared last.
            DestroyObject((stateMachine as Tutorial).gameObject);
            DestroyObject(transform.parent.gameObject);

            coroutine = null;
        }

        private void onActiveSceneChanged(UnityEngine.SceneManagement.Scene old, UnityEngine.SceneManagement.Scene _new)
        {
            if (_new.name.ToLower() == "lobby")
            {
                coroutine = StartCoroutine(_ShowAfterBattle2Mascots());
            }
        }
    }
}
