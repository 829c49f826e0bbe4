/*
 * Drives the second tutorial battle as a chain of mascot prompts, each sending an analytics step
 * from 10 to 17. OnStartState only subscribes to scene changes. When the battle scene becomes
 * active, the handler unsubscribes and starts _ShowBattle2Mascots. That coroutine saves progress,
 * then alternates between showing a prompt and waiting for something: a click, a drag-build, a
 * finished construction, a button becoming enabled or a new building. It checks by polling each
 * frame or every 0.1 or 0.5 seconds. Building colliders and drag handlers are switched off between
 * steps, so clicks reach only the target of the current prompt. The coroutine ends with
 * ToNextState.
 */
using UnityEngine;
using Scripts.Scenes.Battle;
using System.Collections;
using Scripts.Common.Helpers;
using UnityEngine.UI;
using Scripts.Scenes.Battle.GUI;
using Scripts.Core.GUI;
using Scripts.Scenes.Lobby;
using Scripts.Scenes.Battle.Views;
using Scripts.Scenes.Battle.Views.ViewProcesses;
using System.Collections.Generic;
using Scripts.Scenes.Preloader;

namespace Scripts.Common.TutorialSystem
{
    public class State05_BattleWithBot2 : CoreUnity.PatternRealizations.StateMachine.BaseStateMachineState
    {
        [SerializeField]
        private GameObject[] mascotPhrasePrefabs;

        /// <summary>
        /// The locker is created over the GUI canvas when the coroutine starts. It is hidden, not
        /// destroyed, half a second after the first prompt appears, so it covers the first 1.5
        /// seconds.
        /// </summary>
        [SerializeField]
        private GameObject screenLockerPrefab;

        /// <summary>
        /// Hidden during the first three prompts and shown again once the drag-build succeeds; it
        /// stays null if no object of that name exists.
        /// </summary>
        private GameObject moneysInfoBlock;

        public State05_BattleWithBot2()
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
            UnityEngine.SceneManagement.SceneManager.activeSceneChanged -= onActiveSceneChanged;
        }

        private IEnumerator _ShowBattle2Mascots()
        {
            (stateMachine as Tutorial).SaveState(2);
            var canvasGUIRoot = GameObject.Find("CanvasGUI").transform;
            var screenLocker = CommonHelper.Instantiate(canvasGUIRoot, screenLockerPrefab, true, true, true);
            yield return new WaitForSeconds(1);

            moneysInfoBlock = GameObject.Find("moneys-info-block");
            if(moneysInfoBlock != null)
            {
                moneysInfoBlock.SetActive(false);
            }

            // Turning off each building's collider takes it out of physics raycasts. This is
            // repeated before later prompts because the arrays are queried again and new buildings
            // can appear during the battle.
            BuildingView[] allBuildings = GameObject.FindObjectsOfType<BuildingView>();
            foreach (var b in allBuildings)
            {
                b.GetComponent<Collider>().enabled = false;
            }

            AnalyticsWrapper.SendEvent("tutorial", "step", 10);
            GameObject mascotObj = Instantiate(mascotPhrasePrefabs[0]);
            CommonHelper.SetupTutorialMascot(mascotObj, canvasGUIRoot, false);

            yield return new WaitForSeconds(0.5f);
            screenLocker.SetActive(false);

            bool moveNext = false;
            mascotObj.GetComponent<Button>().onClick.AddListener(() => { moveNext = true; });
            while (!moveNext)
            {
                yield return null;
            }
            DestroyObject(mascotObj);

            yield return new WaitForSeconds(0.5f);

            AnalyticsWrapper.SendEvent("tutorial", "step", 11);
            mascotObj = Instantiate(mascotPhrasePrefabs[1]);
            CommonHelper.SetupTutorialMascot(mascotObj, canvasGUIRoot, false);

            moveNext = false;
            mascotObj.GetComponent<Button>().onClick.AddListener(() => { moveNext = true; });
            while (!moveNext)
            {
                yield return null;
            }
            DestroyObject(mascotObj);

            yield return new WaitForSeconds(0.5f);

            AnalyticsWrapper.SendEvent("tutorial", "step", 12);
            mascotObj = Instantiate(mascotPhrasePrefabs[2]);
            CommonHelper.SetupTutorialMascot(mascotObj, canvasGUIRoot, false);
            // The hand's x offset comes from CommonHelper.GetValueFromScreenRatio(-80, -180), and
            // its y is kept. If the child or its RectTransform is missing, the prefab position is
            // left as is.
            var handRoot = mascotObj.transform.Find("root/hand_root");
            if (handRoot != null)
            {
                var handRectRoot = handRoot.GetComponent<RectTransform>();
                if (handRectRoot != null)
                {
                    float posX = CommonHelper.GetValueFromScreenRatio(-80, -180);
                    handRectRoot.anchoredPosition = new Vector2(posX, handRectRoot.anchoredPosition.y);
                }
            }

            moveNext = false;
            bool buildGood = false;
            // Hooks only the drag handler whose ButtonActorInfo has receipt id 44. Starting a drag
            // hides the prompt, and a failed pre-build shows it again. A successful pre-build sets
            // buildGood, cancels that button's DisableEnableUpdate invokes and disables the
            // handler, so no second build can be dragged from it.
            EntityDragHandler[] btnDrags = GameObject.FindObjectsOfType<EntityDragHandler>();
            foreach(EntityDragHandler dh in btnDrags)
            {
                ButtonActorInfo btnActor = dh.GetComponent<ButtonActorInfo>();
                if(btnActor.Receipt.Id == 44)
                {
                    dh.OnBeginDragEvent += () =>
                    {
                        mascotObj.SetActive(false);
                        moveNext = true;
                    };

                    dh.OnPreBuildingPressedButton += (success) =>
                    {
                        if(!success)
                        {
                            mascotObj.SetActive(true);
                            moveNext = false;
                        }
                        else
                        {
                            buildGood = success;
                            btnActor.CancelInvoke("DisableEnableUpdate");
                            dh.enabled = false;
                        }
                    };
                }
            }

            // Ends only on a successful build, so a drag that fails shows the prompt again and the
            // button is disabled before this prompt goes.
            while (!buildGood)
            {
                yield return null;
            }
            DestroyObject(mascotObj);

            if(moneysInfoBlock != null)
            {
                moneysInfoBlock.SetActive(true);
            }

            // Polls every 0.1 s over the player's own buildings with typeId 43, in two phases. The
            // first phase waits until one carries an UnderConstructionProcess. The second starts
            // only after that and waits until one no longer carries the component.
            bool createConstrProcess = false;
            moveNext = false;
            while (!moveNext)
            {
                allBuildings = GameObject.FindObjectsOfType<BuildingView>();
                foreach (var b in allBuildings)
                {
                    b.GetComponent<Collider>().enabled = false;

                    if(b.My)
                    {
                        if(b.Entity.typeId == 43)
                        {
                            if(!createConstrProcess)
                            {
                                UnderConstructionProcess process = b.GetComponent<UnderConstructionProcess>();
                                if(process != null)
                                {
                                    createConstrProcess = true;
                                }
                            }
                            else
                            {
                                UnderConstructionProcess process = b.GetComponent<UnderConstructionProcess>();
                                if (process == null)
                                {
                                    moveNext = true;
                                }
                            }
                        }
                    }
                }

                yield return new WaitForSeconds(0.1f);
            }

            allBuildings = GameObject.FindObjectsOfType<BuildingView>();
            foreach (var b in allBuildings)
            {
                b.GetComponent<Collider>().enabled = false;
            }

            yield return new WaitForSeconds(0.5f);

            // The handler list is captured once and checked every frame until the handler with
            // receipt id 42 reports MeEnabled. Handlers created after this query are not looked
            // at.
            btnDrags = GameObject.FindObjectsOfType<EntityDragHandler>();
            bool showNextMascot = false;
            while (!showNextMascot)
            {
                foreach (EntityDragHandler dh in btnDrags)
                {
                    ButtonActorInfo btnActor = dh.GetComponent<ButtonActorInfo>();
                    if (btnActor.Receipt.Id == 42)
                    {
                        if(btnActor.MeEnabled)
                        {
                            showNextMascot = true;
                        }
                    }
                }

                yield return null;
            }

            AnalyticsWrapper.SendEvent("tutorial", "step", 13);
            mascotObj = Instantiate(mascotPhrasePrefabs[3]);
            CommonHelper.SetupTutorialMascot(mascotObj, canvasGUIRoot, false);

            moveNext = false;
            mascotObj.GetComponent<Button>().onClick.AddListener(() => { moveNext = true; });
            while (!moveNext)
            {
                yield return null;
            }
            DestroyObject(mascotObj);

            allBuildings = GameObject.FindObjectsOfType<BuildingView>();
            foreach (var b in allBuildings)
            {
                b.GetComponent<Collider>().enabled = false;
            }

            yield return new WaitForSeconds(0.5f);

            AnalyticsWrapper.SendEvent("tutorial", "step", 14);
            mascotObj = Instantiate(mascotPhrasePrefabs[4]);
            CommonHelper.SetupTutorialMascot(mascotObj, canvasGUIRoot, false);

            moveNext = false;
            // Polls every 0.5 s until the player owns a building of TypeId 41. Each pass also
            // disables every drag handler except the one with receipt id 42, and cancels the
            // DisableEnableUpdate invokes of those that carry a ButtonActorInfo. This leaves 42 as
            // the only button that can still be dragged.
            while (!moveNext)
            {
                BuildingView[] buildings = GameObject.FindObjectsOfType<BuildingView>();
                foreach (var b in buildings)
                {
                    if (!b.My)
                    {
                        continue;
                    }

                    if (b.TypeId == 41)
                    {
                        moveNext = true;
                    }
                }

                btnDrags = GameObject.FindObjectsOfType<EntityDragHandler>();
                foreach (EntityDragHandler dh in btnDrags)
                {
                    ButtonActorInfo btnActor = dh.GetComponent<ButtonActorInfo>();
                    if (btnActor != null)
                    {
                        if(btnActor.Receipt.Id == 42)
                        {
                            continue;
                        }

                        btnActor.CancelInvoke("DisableEnableUpdate");
                    }

                    dh.enabled = false;
                }

                yield return new WaitForSeconds(0.5f);
            }
            while (!moveNext)
            {
                yield return null;
            }
            DestroyObject(mascotObj);

            allBuildings = GameObject.FindObjectsOfType<BuildingView>();
            foreach (var b in allBuildings)
            {
                b.GetComponent<Collider>().enabled = false;
            }

            yield return new WaitForSeconds(0.5f);

            AnalyticsWrapper.SendEvent("tutorial", "step", 15);
            mascotObj = Instantiate(mascotPhrasePrefabs[5]);
            CommonHelper.SetupTutorialMascot(mascotObj, canvasGUIRoot, false);

            moveNext = false;
            mascotObj.GetComponent<Button>().onClick.AddListener(() => { moveNext = true; });
            while (!moveNext)
            {
                yield return null;
            }
            DestroyObject(mascotObj);
            yield return new WaitForSeconds(0.5f);

            // Uses the handler list from the last pass of the polling loop above. Destroyed
            // handlers compare equal to null through Unity's overloaded operator and are skipped.
            // This time the handler with receipt id 42 is disabled too.
            foreach (var dh in btnDrags)
            {
                if(dh == null)
                {
                    continue;
                }

                dh.enabled = false;
                ButtonActorInfo btnActor = dh.GetComponent<ButtonActorInfo>();
                btnActor.CancelInvoke("DisableEnableUpdate");
            }

            // Stays Vector3.zero if no own building of TypeId 41 is found below; the step-17
            // prompt's unit-making child is moved to this point.
            Vector3 barrackPos = Vector3.zero;

            AnalyticsWrapper.SendEvent("tutorial", "step", 16);
            mascotObj = Instantiate(mascotPhrasePrefabs[6]);
            CommonHelper.SetupTutorialMascot(mascotObj, canvasGUIRoot, false);
            allBuildings = GameObject.FindObjectsOfType<BuildingView>();
            // Stops at the first own building of TypeId 41: its collider is enabled, the prompt
            // root is placed at its screen position with z cleared, and a click on it advances.
            // Buildings checked before it get their collider disabled; those after the break keep
            // the state set earlier.
            foreach (var b in allBuildings)
            {
                if (b.My && b.TypeId == 41)
                {
                    b.GetComponent<Collider>().enabled = true;

                    var trRoot = mascotObj.transform.Find("root");
                    var screenPos = Camera.main.WorldToScreenPoint(b.transform.position);
                    screenPos.z = 0;
                    trRoot.position = screenPos;
                    barrackPos = screenPos;
                    b.OnClick += (arg1, arg2) =>
                    {
                        moveNext = true;
                    };

                    break;
                }

                b.GetComponent<Collider>().enabled = false;
            }

            // Reset after the click handler is attached; no click can arrive in between because
            // the coroutine doesn't yield until the loop.
            moveNext = false;
            while (!moveNext)
            {
                yield return null;
            }
            DestroyObject(mascotObj);

            yield return new WaitForSeconds(0.5f);

            allBuildings = GameObject.FindObjectsOfType<BuildingView>();
            foreach (var b in allBuildings)
            {
                b.GetComponent<Collider>().enabled = false;
            }

            AnalyticsWrapper.SendEvent("tutorial", "step", 17);
            mascotObj = Instantiate(mascotPhrasePrefabs[7]);
            CommonHelper.SetupTutorialMascot(mascotObj, canvasGUIRoot, false);
            // The same hand adjustment as in step 12, with a deeper child path and the values -135
            // and -270.
            handRoot = mascotObj.transform.Find("root/root2/hand_root");
            if (handRoot != null)
            {
                var handRectRoot = handRoot.GetComponent<RectTransform>();
                if (handRectRoot != null)
                {
                    float posX = CommonHelper.GetValueFromScreenRatio(-135, -270);
                    handRectRoot.anchoredPosition = new Vector2(posX, handRectRoot.anchoredPosition.y);
                }
            }

            var trUnitMaking = mascotObj.transform.Find("root/unitMaking(Clone)");
            if(trUnitMaking != null)
            {
                trUnitMaking.position = barrackPos;
            }

            moveNext = false;
            // A click on any ButtonActorInfo ends this step, not only a particular one.
            var actorButtons = GameObject.FindObjectsOfType<ButtonActorInfo>();
            for (int i = 0; i < actorButtons.Length; ++i)
            {
                actorButtons[i].OnClick += () =>
                {
                    moveNext = true;
                };
            }
            while (!moveNext)
            {
                yield return null;
            }
            DestroyObject(mascotObj);

            yield return new WaitForSeconds(0.5f);

            // Re-enables the colliders of the array queried before step 17, so buildings added
            // after that query are left as they are.
            foreach (var b in allBuildings)
            {
                b.GetComponent<Collider>().enabled = true;
            }

            ToNextState();
        }

        private void onActiveSceneChanged(UnityEngine.SceneManagement.Scene old, UnityEngine.SceneManagement.Scene _new)
        {
            // Matches "battle" in any capitalisation. Unsubscribing before the coroutine starts
            // means the sequence runs once even if the battle scene loads again.
            if (_new.name.ToLower() == "battle")
            {
                UnityEngine.SceneManagement.SceneManager.activeSceneChanged -= onActiveSceneChanged;
                StartCoroutine(_ShowBattle2Mascots());
            }
        }
    }
}
