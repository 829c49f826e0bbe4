/*
 * Waits for the active scene to change to one named battle, in any letter case. It then runs a
 * coroutine that hides the fog plane and the DownPanel, disables all building colliders, and shows
 * four mascot phrase prefabs in turn, each waiting for a click on its Button. Analytics steps 0 to
 * 3 are sent, each just before its phrase appears. At the end the hidden DownPanel is passed as
 * the argument to ToNextState.
 */
using Scripts.Core.Common;
using Core.Game.Network;
using Scripts.Common.Data;
using UnityEngine;
using Scripts.Common.Helpers;
using Adic;
using Scripts.Scenes.Battle;
using Scripts.Scenes.Battle.Views;
using Scripts.Scenes.Battle.GUI;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Core.Game.Network.Arena;

namespace Scripts.Common.TutorialSystem
{
    public class State02_RemoveFOWAndShowFirstMascot : Scripts.CoreUnity.PatternRealizations.StateMachine.BaseStateMachineState
    {
        [SerializeField]
        private GameObject[] mascotPhrasePrefabs;

        private GameObject downPanel;

        public override void OnStartState(Scripts.CoreUnity.PatternRealizations.StateMachine.IStateMachine stateMachine, params object[] args)
        {

            base.OnStartState(stateMachine, args);

          // The handler is also removed in OnEndState, so a state that ends before the battle
          // scene loads leaves no subscription behind.
          SceneManager.activeSceneChanged += onActiveSceneChanged;
        }

        public override void OnEndState()
        {
            base.OnEndState();

            SceneManager.activeSceneChanged -= onActiveSceneChanged;
        }

        private void onActiveSceneChanged(Scene old, Scene _new)
        {
            if (_new.name.ToLower() == "battle")
            {
                // Removed on the first match, so the coroutine starts once even if a battle scene
                // becomes active again.
                SceneManager.activeSceneChanged -= onActiveSceneChanged;
                this.StartCoroutine(this._ShowFirstMascotStep1_4());
            }
        }

        // STEP 1_4 SHOW MASCOT PHRASES
        private System.Collections.IEnumerator _ShowFirstMascotStep1_4()
        {
            yield return new WaitForSeconds(0.1f);

            var fogPlane = GameObject.Find("fogPlane");
            if (fogPlane != null)
            {
                fogPlane.SetActive(false);
            }

            // Kept in a field because GameObject.Find does not return inactive objects. Once
            // hidden, the panel could not be looked up again to hand to the next state.
            downPanel = GameObject.Find("DownPanel");
            if (downPanel != null)
            {
                downPanel.SetActive(false);
            }

            var allBuildings = GameObject.FindObjectsOfType<BuildingView>();
            foreach (var cBuilding in allBuildings)
            {
                // With colliders off, building clicks cannot interrupt the phrases; State03 turns
                // selected ones back on.
                cBuilding.GetComponent<Collider>().enabled = false;
            }

            yield return new WaitForSeconds(1);

            var canvasGUIRoot = GameObject.Find("CanvasGUI").transform;
            AnalyticsWrapper.SendEvent("tutorial", "step", 0);
            // Indexes 0 to 3 are used, so mascotPhrasePrefabs needs at least four entries.
            var mascotObj = GameObject.Instantiate(this.mascotPhrasePrefabs[0]);
            CommonHelper.SetupTutorialMascot(mascotObj, canvasGUIRoot);
            // The click listener only sets this captured flag, and the loop below polls it once
            // per frame.
            bool moveNext = false;
            mascotObj.GetComponent<Button>().onClick.AddListener(() =>
            {
                moveNext = true;
            });
            while (!moveNext)
            {
                yield return null;
            }
            GameObject.DestroyObject(mascotObj);
            AnalyticsWrapper.SendEvent("tutorial", "step", 1);


            mascotObj = GameObject.Instantiate(this.mascotPhrasePrefabs[1]);
            CommonHelper.SetupTutorialMascot(mascotObj, canvasGUIRoot);
            moveNext = false;
            mascotObj.GetComponent<Button>().onClick.AddListener(() =>
            {
                moveNext = true;
            });
            while (!moveNext)
            {
                yield return null;
            }
            GameObject.DestroyObject(mascotObj);
            AnalyticsWrapper.SendEvent("tutorial", "step", 2);


            mascotObj = GameObject.Instantiate(this.mascotPhrasePrefabs[2]);
            CommonHelper.SetupTutorialMascot(mascotObj, canvasGUIRoot);
            moveNext = false;
            mascotObj.GetComponent<Button>().onClick.AddListener(() =>
            {
                moveNext = true;
            });
            while (!moveNext)
            {
                yield return null;
            }

            // The third phrase slides 3000 units left over 1 second and is destroyed after the
            // same second. The fourth phrase appears at once, without waiting for the slide.
            Vector3 toMove = mascotObj.transform.position - new Vector3(3000, 0, 0);
            iTween.MoveTo(mascotObj, toMove, 1);
            GameObject.DestroyObject(mascotObj, 1);
            AnalyticsWrapper.SendEvent("tutorial", "step", 3);

            mascotObj = GameObject.Instantiate(this.mascotPhrasePrefabs[3]);
            CommonHelper.SetupTutorialMascot(mascotObj, canvasGUIRoot);
            moveNext = false;
            mascotObj.GetComponent<Button>().onClick.AddListener(() =>
            {
                moveNext = true;
            });
            while (!moveNext)
            {
                yield return null;
            }
            GameObject.DestroyObject(mascotObj);

            yield return new WaitForSeconds(1);

            // The DownPanel reference, possibly null, becomes the next state's first argument.
            this.ToNextState(this.downPanel);
        }
    }
}
