/*
 * Takes the hidden bottom panel as its first start argument and walks the player through building
 * and unit steps, sending analytics steps 4 to 7 with a mascot phrase for each. The player is
 * allowed to click only their own type 41 building. The panel then comes back without its money
 * block and with only actor buttons whose receipt Id is 68, and three actor button clicks are
 * awaited. Next only their own type 59 building can be clicked, then one more actor button click
 * is needed. Finally colliders return on all of the player's own buildings before ToNextState.
 * Each wait polls a captured local flag or counter once per frame.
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

namespace Scripts.Common.TutorialSystem
{
    public class State03_Create3Units : Scripts.CoreUnity.PatternRealizations.StateMachine.BaseStateMachineState
    {
        [SerializeField]
        private GameObject[] mascotPhrasePrefabs;

        private GameObject downPanel;
        private Transform moneysInfoBlock;
        private Transform needMoreUnitsText;

        public override void OnStartState(Scripts.CoreUnity.PatternRealizations.StateMachine.IStateMachine stateMachine, params object[] args)
        {

            base.OnStartState(stateMachine, args);

            // The first argument must be a GameObject or null; a null panel skips the panel setup
            // below.
            this.downPanel = (GameObject)args[0];

            this.StartCoroutine(this._MeProcessing());
        }

        // STEP 1_5 GREY UNITS CREATION
        private System.Collections.IEnumerator _MeProcessing()
        {

            var canvasGUIRoot = GameObject.Find("CanvasGUI").transform;
            AnalyticsWrapper.SendEvent("tutorial", "step", 4);
            var mascotObj = GameObject.Instantiate(this.mascotPhrasePrefabs[0]);
            CommonHelper.SetupTutorialMascot(mascotObj, canvasGUIRoot);
            bool moveNext = false;
            var allBuildings = GameObject.FindObjectsOfType<BuildingView>();
            foreach (var cBuilding in allBuildings)
            {
                // Only the player's own type 41 buildings accept clicks; every other collider is
                // turned off, so clicks elsewhere do nothing.
                if (cBuilding.TypeId == 41 && cBuilding.My)
                {
                    cBuilding.GetComponent<Collider>().enabled = true;
                    cBuilding.OnClick += (arg1, arg2) =>
                    {
                        moveNext = true;
                    };
                }
                else
                {
                    cBuilding.GetComponent<Collider>().enabled = false;
                }
            }
            while (!moveNext)
            {
                yield return null;
            }
            GameObject.DestroyObject(mascotObj);
            // All colliders go off again once the click has happened, so nothing else can be
            // clicked during the next phrase.
            allBuildings = GameObject.FindObjectsOfType<BuildingView>();
            foreach (var cBuilding in allBuildings)
            {
                cBuilding.GetComponent<Collider>().enabled = false;
            }

            yield return new WaitForSeconds(0.5f);

            if (this.downPanel != null)
            {
                // The panel is shown first because FindObjectsOfType skips inactive objects; its
                // actor buttons would not be found while it was hidden.
                this.downPanel.SetActive(true);
                this.moneysInfoBlock = this.downPanel.transform.Find("moneys-info-block");
                if (this.moneysInfoBlock != null)
                {
                    this.moneysInfoBlock.gameObject.SetActive(false);
                }
                var allActorButtons = GameObject.FindObjectsOfType<ButtonActorInfo>();

                for (var i = 0; i < allActorButtons.Length; i++)
                {
                    // Every actor button whose receipt Id is not 68 is removed, leaving only that
                    // one to build with.
                    if (allActorButtons[i].Receipt.Id != 68)
                    {
                        GameObject.DestroyObject(allActorButtons[i].gameObject);
                    }
                }
            }


            AnalyticsWrapper.SendEvent("tutorial", "step", 5);
            mascotObj = GameObject.Instantiate(this.mascotPhrasePrefabs[1]);
            CommonHelper.SetupTutorialMascot(mascotObj, canvasGUIRoot);
            needMoreUnitsText = mascotObj.transform.Find("root/Text");
            // The hint under the phrase starts hidden and is shown only by the loop below.
            needMoreUnitsText.gameObject.SetActive(false);
            int moveNextCounter = 0;
            var actorButtons = GameObject.FindObjectsOfType<ButtonActorInfo>();
            for (var i = 0; i < actorButtons.Length; i++)
            {
                actorButtons[i].OnClick += () =>
                {
                    moveNextCounter += 1;
                };
            }
            var tTimer = 0f;
            while (moveNextCounter < 3)
            {
                // The timer counts frame time once the first unit is made and is never reset by
                // later clicks. For example, after one click at 0 s and a second at 2 s, the hint
                // still shows just past 3 s if the third click has not come.
                if (!needMoreUnitsText.gameObject.activeSelf && moveNextCounter > 0)
                {
                    tTimer += Time.deltaTime;
                    if (tTimer > 3)
                    {
                        needMoreUnitsText.gameObject.SetActive(true);
                    }
                }
                yield return null;
            }
            GameObject.DestroyObject(mascotObj);

            yield return new WaitForSeconds(0.5f);
            needMoreUnitsText = null;



            AnalyticsWrapper.SendEvent("tutorial", "step", 6);
            mascotObj = GameObject.Instantiate(this.mascotPhrasePrefabs[2]);
            CommonHelper.SetupTutorialMascot(mascotObj, canvasGUIRoot);
            allBuildings = GameObject.FindObjectsOfType<BuildingView>();
            moveNext = false;
            foreach (var cBuilding in allBuildings)
            {
                if (cBuilding.TypeId == 59 && cBuilding.My)
                {
                    cBuilding.GetComponent<Collider>().enabled = true;
                    // Handlers added to buildings earlier remain subscribed, but those colliders
                    // are now off, so only this building's click sets the flag.
                    cBuilding.OnClick += (arg1, arg2) =>
                    {
                        moveNext = true;
                    };
                }
                else
                {
                    cBuilding.GetComponent<Collider>().enabled = false;
                }
            }
            while (!moveNext)
            {
                yield return null;
            }
            GameObject.DestroyObject(mascotObj);
            yield return new WaitForSeconds(0.5f);

            AnalyticsWrapper.SendEvent("tutorial", "step", 7);
            mascotObj = GameObject.Instantiate(this.mascotPhrasePrefabs[3]);
            CommonHelper.SetupTutorialMascot(mascotObj, canvasGUIRoot);
            // The handlers from the three-unit step stay attached and update this same counter, so
            // one click can add more than 1; any single click ends the wait.
            moveNextCounter = 0;
            actorButtons = GameObject.FindObjectsOfType<ButtonActorInfo>();
            for (var i = 0; i < actorButtons.Length; i++)
            {
                actorButtons[i].OnClick += () =>
                {
                    moveNextCounter += 1;
                };
            }
            while (moveNextCounter < 1)
            {
                yield return null;
            }
            GameObject.DestroyObject(mascotObj);
            yield return new WaitForSeconds(0.5f);

            allBuildings = GameObject.FindObjectsOfType<BuildingView>();
            // Only the player's own buildings get their colliders back; all others stay disabled.
            foreach (var cBuilding in allBuildings)
            {
                if (cBuilding.My)
                {
                    cBuilding.GetComponent<Collider>().enabled = true;
                }
            }

            this.ToNextState();
        }

        public override void OnEndState()
        {
            base.OnEndState();
        }
    }
}
