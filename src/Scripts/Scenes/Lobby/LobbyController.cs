/*
 * Drives the lobby screen: it moves the camera between look points, shows a blur mask over the
 * chosen panel, and starts or cancels a fight. A fight start locks the lobby buttons, asks the
 * meta server for an arena ticket, connects to the arena server with the returned token, signs in,
 * and fetches arena info into player data. It then loads the battle scene. Each network step runs
 * inside the previous step's response callback, so the order is fixed. A failed arena connect or a
 * successful ticket removal unlocks the lobby again through ShowWaitFightButtonsState.
 */
namespace Scripts.Scenes.Lobby
{
    using System;
    using System.Collections;
    using Adic;
    using Common;
    using Common.Data;
    using Common.Helpers;
    using Core.Format;
    using global::Core.Game.Network;
    using global::Core.Game.Network.Arena.Handlers;
    using global::Core.Game.Network.Arena.Requests;
    using global::Core.Game.Network.Common;
    using global::Core.Game.Network.Meta.Handlers;
    using global::Core.Game.Network.Meta.Requests;
    using Common.TutorialSystem;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    public class LobbyController : MonoBehaviour
    {
        [Inject]
        private IPlayerData playerData;

        [Inject]
        private IGameData gameData;

        [Inject("MetaServer")]
        private INetworkManager metaServer;

        [Inject("ArenaServer")]
        private INetworkManager arenaServer;

        [Inject]
        private IServerConnectionWrapper serverConnectionWrapper;

        [SerializeField]
        private Transform[] lookPoints;

        [SerializeField] private Transform[] moveBlurMaskBefore;

        [SerializeField]
        private GameObject[] activeButtons;

        [SerializeField]
        private GameObject[] passiveButtons;

        [SerializeField]
        private GameObject buttonCancelFight;

        [SerializeField]
        private GameObject buttonShop;

        [SerializeField]
        private GameObject blurMaskObj;

        [SerializeField]
        private GameObject shopObject;

        [SerializeField]
        private GameObject comingSoonPopup;

        [SerializeField]
        private FractionSelectorController frSelController;

        [SerializeField]
        private FractionSpellInfo[] fractionInfoSpellsPoint;

        [SerializeField]
        private GameObject buttonRestorePurchases;

        /// <summary>
        /// Index of the look point the camera last moved to. It starts at 0, so pressing point 0
        /// again from there starts a fight instead of moving the camera.
        /// </summary>
        private int selectedLookPoint;
        /// <summary>
        /// Whether the last fight request was a training fight against a bot. It is read again by
        /// the ticket request and by the analytics event at the end of the network chain.
        /// </summary>
        private bool lastStartWithBot = false;

        [SerializeField]
        private BattleModeSelectorController battleModeSelector;
        /// <summary>
        /// Original parent of the blur mask while ShowBlurMask has moved it next to a panel. It is
        /// null while the mask sits under its own parent.
        /// </summary>
        private Transform blurMaskParentMembered;
        /// <summary>
        /// Running waiting timer, kept so ShowWaitFightButtonsState can stop it.
        /// </summary>
        private Coroutine timerCoroutine;

        private void Start()
        {
            // Inject fills the [Inject] fields, so it must run before playerData is read below.
            this.Inject();
            // An empty alias means no fraction has been chosen yet, so the selector's first
            // fraction becomes the default before the selector refreshes.
            if (this.playerData.CurrentFractionAlias == string.Empty)
            {
                this.playerData.CurrentFractionAlias = this.frSelController.fractionsData[0].Alias;
            }

            this.frSelController.UpdateCurSelected();

            this.buttonCancelFight.SetActive(false);
            this.comingSoonPopup.SetActive(false);

            // Pairs fraction data with spell info panels by index. The loop stops at the shorter
            // array, so any extra panels are left untouched.
            for (int i = 0; i < this.frSelController.fractionsData.Length && i < this.fractionInfoSpellsPoint.Length; i++)
            {
                this.fractionInfoSpellsPoint[i].FractionsData = this.frSelController.fractionsData[i];
                this.fractionInfoSpellsPoint[i].gameObject.SetActive(true);
            }
            
            this.buttonRestorePurchases.SetActive(false);
        }

        public void OnUpdateAfterRestorePurchasing()
        {
            Debug.Log("OnUpdateAfterRestorePurchasing");
            // Refreshes the offer system and the fraction selector in the scene after purchases
            // are restored; each is skipped if it is not found.
            var ofSys = FindObjectOfType<OfferSystem>();
            if (ofSys != null)
            {
                ofSys.UpdateCurrentOffer();
            }
            var frSelControl = FindObjectOfType<FractionSelectorController>();
            if (frSelControl != null)
            {
                frSelControl.UpdateCurSelected();
            }
        }

        /// <summary>
        /// Index 0 does two things: pressed while the camera is already at point 0, it starts a
        /// fight, with training mode meaning a bot fight. Index 4 never moves the camera; it
        /// briefly shows the shop with a coming soon popup.
        /// </summary>
        public void OnGoToLookPoint(int index)
        {
            if (selectedLookPoint == 0 && index == 0)
            {
                this.OnPressedStart(this.battleModeSelector.SelectedMode == (int)BattleMode.Training);
            }
            else if (index == 4)
            {
                this.shopObject.SetActive(true);
                this.StartCoroutine(this._ShowComingSoonPopup());
            }
            else
            {
                // The target keeps the camera's own z, so only x and y change; for example, a
                // camera at (0,0,-10) and a point at (5,2,0) give (5,2,-10).
                Vector3 newPosition = Camera.main.transform.position;
                Vector3 tempPoint = this.lookPoints[index].position;
                tempPoint.z = newPosition.z;

                // Puts back a mask that ShowBlurMask moved, resetting its position and scale under
                // the original parent, then hides it for the duration of the move.
                if (this.blurMaskParentMembered != null)
                {
                    this.blurMaskObj.transform.SetParent(this.blurMaskParentMembered);
                    this.blurMaskObj.transform.localPosition = Vector3.zero;
                    this.blurMaskObj.transform.localScale = Vector3.one;
                    this.blurMaskParentMembered = null;
                }
                this.blurMaskObj.SetActive(false);

                float desiredTime = .5f;
                iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", tempPoint, "time", desiredTime, "easeType", "linear"));
                
                // Drops any ShowBlurMask still pending from an earlier move, so the mask appears
                // only when this 0.5 s move ends.
                this.CancelInvoke("ShowBlurMask");
                this.Invoke("ShowBlurMask", desiredTime);

                this.selectedLookPoint = index;
                // Only the chosen index shows its active button, and every other index shows its
                // passive one. passiveButtons must be at least as long as activeButtons.
                for (int i = 0; i < this.activeButtons.Length; i++)
                {
                    this.activeButtons[i].SetActive(i == index);
                    this.passiveButtons[i].SetActive(! (i == index));
                }
            }
        }

        /// <summary>
        /// Runs once the camera move ends. If moveBlurMaskBefore holds a transform for the current
        /// point, the mask moves under that transform's parent and its old parent is remembered so
        /// OnGoToLookPoint can restore it.
        /// </summary>
        private void ShowBlurMask()
        {
            this.blurMaskObj.SetActive(true);
            if (this.selectedLookPoint < this.moveBlurMaskBefore.Length
                && this.moveBlurMaskBefore[this.selectedLookPoint] != null)
            {
                this.blurMaskParentMembered = this.blurMaskObj.transform.parent;

                Transform parent = this.moveBlurMaskBefore[this.selectedLookPoint];
                
                this.blurMaskObj.transform.SetParent(parent.parent);
                this.blurMaskObj.transform.localPosition = Vector3.zero;
                this.blurMaskObj.transform.localScale = Vector3.one;
                // The mask takes the target's sibling slot and the target is then pushed later, so
                // the mask draws first and the target stays above the blur.
                this.blurMaskObj.GetComponent<RectTransform>().SetSiblingIndex(parent.GetComponent<RectTransform>().GetSiblingIndex());
                parent.GetComponent<RectTransform>().SetSiblingIndex(parent.GetComponent<RectTransform>().GetSiblingIndex() + 1);

            }
        }

        /// <summary>
        /// Shows the popup for two seconds, then hides it together with the shop.
        /// </summary>
        IEnumerator _ShowComingSoonPopup()
        {
            this.comingSoonPopup.SetActive(true);
            yield return new WaitForSeconds(2f);
            this.comingSoonPopup.SetActive(false);
            this.shopObject.SetActive(false);
        }
        
        /// <summary>
        /// Runs until stopped. The label text read at the start is kept, and each second the label
        /// is rewritten as that text followed by "Waiting" and the elapsed time; for example, at
        /// counter 65 it shows the time string for 65 seconds.
        /// </summary>
        private IEnumerator _StartTimer()
        {
            string rememberText = this.battleModeSelector.CurrentSelectedMode.text;
            int counter = 0;
            while (true)
            {
                this.battleModeSelector.CurrentSelectedMode.text = string.Format("{0} {1} {2}", rememberText, "Waiting",
                    Converter.SecondsToTimeString(counter, true));
                yield return new WaitForSeconds(1);
                counter += 1;
            }
        }

        /// <summary>
        /// Asks the meta server to drop the queued ticket. The lobby is unlocked only when the
        /// reply status is success; otherwise it stays in the waiting state.
        /// </summary>
        public void OnPressedCancelFight()
        {
            metaServer.Send<EmptyRequestPayload, RemoveTicketRequestPayload>(new RemoveTicketRequest(),
                (session, millis, payload) =>
                {
                    if (payload.status == Constants.REMOVE_TICKET_STATUS_SUCCESS)
                    {
                        this.ShowWaitFightButtonsState(false, false);
                    }
                });
        }

        private void OnPressedStart(bool withBot)
        {
            // While a Tutorial object exists and its state is earlier than FightBegin, pressing
            // start does nothing.
            var tutor = GameObject.Find("Tutorial");
            if (tutor != null)
            {
                var tutorState = tutor.GetComponent<Tutorial>().State;
                if (tutorState < (int) TutorialState.FightBegin)
                {
                    return;
                }
            }
            
            this.lastStartWithBot = withBot;
            // Cancel stays hidden for this request, since no ticket exists yet that could be
            // removed.
            this.ShowWaitFightButtonsState(true, true);
            this.CreateArenaTicket();
        }

        /// <summary>
        /// With flag true, every lobby and shop button is locked, cancel is shown unless
        /// disableCancel is set, and the waiting timer starts. With flag false, the timer stops,
        /// the selected battle mode is re-applied, every Button in the scene becomes interactable
        /// again, and any FractionView found is re-enabled.
        /// </summary>
        public void ShowWaitFightButtonsState(bool flag, bool disableCancel = false)
        {
            foreach (GameObject go in this.activeButtons)
            {
                go.GetComponent<Button>().interactable = !flag;
            }

            foreach (GameObject go in this.passiveButtons)
            {
                go.GetComponent<Button>().interactable = !flag;
            }
            this.buttonShop.GetComponent<Button>().interactable = !flag;
            
            this.buttonCancelFight.SetActive(flag);

            if (flag)
            {
                this.timerCoroutine = this.StartCoroutine(this._StartTimer());
                
                if (disableCancel)
                {
                    this.buttonCancelFight.SetActive(false);
                }
            } else
            {
                if (this.timerCoroutine != null)
                {
                    this.StopCoroutine(this.timerCoroutine);
                    this.timerCoroutine = null;
                }
                this.battleModeSelector.OnPressedMode(this.battleModeSelector.SelectedMode);
                foreach (Button button in FindObjectsOfType<Button>())
                {
                    button.interactable = true;
                }
                
                var fractionView = FindObjectOfType<FractionView>();
                if (fractionView != null)
                {
                    fractionView.enabled = true;
                }
            }
        }

        /// <summary>
        /// Sends the bot flag and the current fraction alias; the token in the reply is what the
        /// arena sign-in uses later.
        /// </summary>
        private void CreateArenaTicket()
        {
            string fractionAlias = this.playerData.CurrentFractionAlias;
            metaServer.Send<CreateTicketRequestPayload, CreateTicketResponsePayload>(
                new CreateTicketRequest(this.lastStartWithBot, fractionAlias),
                (session, millis, payload) =>
                {
                    Debug.Log("Match created: " + payload);
                    this.ConnectInArena(payload.ip, payload.port, payload.token);
                });
        }

        private void ConnectInArena(string ip, int port, string token)
        {
            // The handler removes itself on its first call, so each subscription handles only one
            // connect result.
            this.arenaServer.OnConnectHandler += this.ArenaServerOnOnConnectHandler;
            this.serverConnectionWrapper.ArenaToken = token;
            this.arenaServer.Connect();
        }

        private void ArenaServerOnOnConnectHandler(bool status, string message)
        {
            this.arenaServer.OnConnectHandler -= this.ArenaServerOnOnConnectHandler;
            // A failed connect signs in nowhere: the fight buttons come back.
            if (!status)
            {
                this.ShowWaitFightButtonsState(false);
                return;
            }
            // Signs in with the token stored by ConnectInArena. The session id from the reply is
            // set on the arena connection before the next arena request is sent.
            this.arenaServer.Send<ArenaSignInRequestPayload, SignInResponsePayload>(new ArenaSignInRequest
                {
                    Token = this.serverConnectionWrapper.ArenaToken
                },
                this.OnSignInResponse);
        }

        private void OnSignInResponse(string session, long millis, SignInResponsePayload payload)
        {
            Debug.Log("Arena session id: " + payload.sessionId);
            this.arenaServer.Session = payload.sessionId;

            this.arenaServer.Send<EmptyRequestPayload, GetArenaInfoResponsePayload>(new GetArenaInfoRequest
                {
                },
                this.OnGetArenaInfoHandler);
        }

        private void OnGetArenaInfoHandler(string session, long timestamp, GetArenaInfoResponsePayload payload)
        {
            // Player data receives the arena setup before the battle scene loads. The analytics
            // event sends 0 for a bot fight and 1 otherwise.
            this.playerData.SetupArena(session, payload, this.gameData);

            AnalyticsWrapper.SendEvent("start_battle", "real_player", this.lastStartWithBot ? 0 : 1);
            SceneManager.LoadScene("battle");
        }
    }
}
