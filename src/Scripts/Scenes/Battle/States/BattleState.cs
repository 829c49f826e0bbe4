/*
 * Runs the live battle. OnStartState initialises the game field, then subscribes to its selection
 * events, player data updates and arena ticks and registers for "battleEndResponse", and
 * OnEndState removes each of these again. Selecting an actor rebuilds the button row in
 * downPanelElements, and clicking a unit button sends a MakeUnitRequest to the arena server. Ticks
 * refresh the timer label, and the battle end payload is reduced to a result code before switching
 * to the ShowResults state.
 */
using UnityEngine;
using UnityEngine.UI;
using Scripts.CoreUnity.PatternRealizations.StateMachine;
using Scripts.Core.Format;
using Scripts.Core.Game.Network.Dto;
using Scripts.Scenes.Battle.Views;
using System.Collections.Generic;
using Adic;
using Scripts.Common.Data;
using Core.Game.Network.Arena;
using Core.Game.Network.Arena.Requests;
using Core.Game.Network.Common;
using Core.Game.Network;
using Core.Game.Network.Handlers;
using Core.Game.Network.Arena.Handlers;
using System;
using Scripts.Common;
using Scripts.Common.Helpers;
using Scripts.Scenes.Battle.GameFieldData;
using Scripts.Scenes.Battle.GUI;

namespace Scripts.Scenes.Battle.States
{
    public class BattleState : BaseStateMachineState, IHandler
    {
        [Inject("ArenaServer")]
        INetworkManager arenaServer;

        [Inject]
        IArenaTicksScanner arenaTicksScanner;

        [Inject]
        IPlayerData playerData;

        [Inject]
        IGameData gameData;

        [SerializeField]
        IBattleViewFactoryContainer battleViewFactory;

        [SerializeField]
        GameFieldData.IGameFieldContainer gameField;

        [SerializeField]
        Transform rootForCreatingButtons;

        [SerializeField]
        Text timerValue;

        [SerializeField]
        Text moneysValue;

        /// <summary>
        /// Buttons created for the current selection; ClearDownPanel destroys them and empties the
        /// list before each rebuild.
        /// </summary>
        List<GameObject> downPanelElements = new List<GameObject>();

        #region IGameFieldEvents
        /// <summary>
        /// Receipts that are unknown, whose SubType names no item, or for which the factory returns
        /// no button are skipped, so the row can hold fewer buttons than receipts.
        /// </summary>
        void GameField_Result_OnShowCreateList(long[] receipts, ActorDto actor, IEntityView entityView)
        {
            Vector2 pos = new Vector2(actor.i.Value, actor.j.Value);

            ClearDownPanel();

            for (int iR = 0; iR < receipts.Length; iR++)
            {
                long receiptID = receipts[iR];

                ItemData itemReceipt = gameData.FindReceipt(receiptID);
                if (itemReceipt == null)
                {
                    continue;
                }
                ItemData produceItem = gameData.FindItem(itemReceipt.SubType);
                if (produceItem == null)
                {
                    continue;
                }

                // Variables declared inside the loop body are fresh each iteration, so every
                // button's click closure keeps its own receipt, product and position.
                Vector2 pos1 = pos;
                Button objButton = battleViewFactory.Result.CreateEntityButton(itemReceipt);

                if (objButton == null)
                {
                    Debug.LogWarning("Cannot create button for this receipt id: " + itemReceipt.Id);
                    continue;
                }

                ButtonActorInfo buttonInfo = objButton.GetComponent<ButtonActorInfo>();
                buttonInfo.EntityView = entityView;
                buttonInfo.OnClick += () =>
                {
                    // The produced item's Type picks the action; other types do nothing on click.
                    if (produceItem.Type == "BUILDING")
                    {
                        OnShowCellsForBuilding(itemReceipt, pos1);
                    }
                    else if (produceItem.Type == "UNIT")
                    {
                        OnCreateUnit(itemReceipt, pos1, actor);
                    }
                };

                downPanelElements.Add(objButton.gameObject);
            }

            // GetValueOrDefault gives 0 when typeId is missing; an unknown item gets no upgrade
            // button.
            ItemData itemBuild = gameData.FindItem(actor.typeId.GetValueOrDefault());

            // Only mine and barricade buildings get an upgrade button, added to the same list so
            // the next clear removes it too.
            if (itemBuild != null && (itemBuild.SubType == "MINE_BUILDING" || itemBuild.SubType == "BARRICADE_BUILDING"))
            {
                Button objButton = battleViewFactory.Result.CreateUpgradeButton(actor);
                downPanelElements.Add(objButton.gameObject);
            }
        }
        #endregion

        void PlayerData_OnUpdate()
        {
            if (moneysValue != null && playerData != null)
            {
                moneysValue.text = "" + playerData.Money;
            }
        }

        void OnShowCellsForBuilding(ItemData b, Vector2 pos)
        {
        }

        void OnCreateBuildingResponse(string session, long ms, EmptyRequestPayload payload)
        {
            Debug.Log("OnCreateBuildingResponse : " + payload);
        }

        void OnDestroySelectedEntity(IEntityView ent)
        {
            ClearDownPanel();
        }

        void OnCreateUnit(ItemData u, Vector2 pos, ActorDto actor)
        {
            // The request carries the id of the inventory instance found for the receipt's Id, not
            // the receipt id itself, plus the producing building's actor id; the response is only
            // logged.
            ItemInstanceDto receiptItemInstance = gameData.FindInventoryItem(u.Id);
            arenaServer.Send<MakeUnitRequestPayload, EmptyRequestPayload>(new MakeUnitRequest()
            {
                ReceiptId = receiptItemInstance.id,
                BuildingId = actor.id
            }, OnCreateUnitResponse);
        }

        void OnCreateUnitResponse(string session, long ms, EmptyRequestPayload payload)
        {
            Debug.Log("OnCreateUnitResponse : " + payload);
        }

        void ClearDownPanel()
        {
            foreach (GameObject li in downPanelElements)
            {
                DestroyObject(li);
            }
            downPanelElements.Clear();

            // After the buttons are destroyed, the button root is moved back to x = 0, keeping its
            // y, and any building placement in progress is cancelled through OnPressedNO on the
            // first controller found.
            Vector2 p = rootForCreatingButtons.GetComponent<RectTransform>().anchoredPosition;

            rootForCreatingButtons.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, p.y);

            PreBuildingModeController buildModeContr = FindObjectOfType<PreBuildingModeController>();
            if (buildModeContr != null)
            {
                buildModeContr.OnPressedNO();
            }
        }

        #region IState
        public override void OnStartState(IStateMachine stateMachine, params object[] args)
        {
            base.OnStartState(stateMachine, args);

            // The field is initialised before any of its events are subscribed.
            gameField.Result.Init();

            gameField.Result.OnShowCreateList += GameField_Result_OnShowCreateList;
            gameField.Result.OnDestroySelectedEntity += OnDestroySelectedEntity;

            playerData.OnUpdate += PlayerData_OnUpdate;
            // Called once by hand so the money label shows the current value without waiting for
            // the first update.
            PlayerData_OnUpdate();

            arenaTicksScanner.OnTick += OnArenaTick;

            // Registers this object so Handle receives the battle end payload, whose type
            // GetPayloadType reports.
            arenaServer.ResponseHandler.AddResponseHandler("battleEndResponse", this);
        }

        public override void OnEndState()
        {
            playerData.OnUpdate -= PlayerData_OnUpdate;
            gameField.Result.OnShowCreateList -= GameField_Result_OnShowCreateList;
            gameField.Result.OnDestroySelectedEntity -= OnDestroySelectedEntity;

            arenaTicksScanner.OnTick -= OnArenaTick;

            arenaServer.ResponseHandler.RemoveResponseHandler("battleEndResponse", this);

            base.OnEndState();
        }

        void OnArenaTick(long timestamp, ITickData tickData)
        {
            // Elapsed battle time: a start of 10000 ms and a current 75500 ms give 65.5 s, passed
            // on as 65 after the int cast truncates.
            float seconds = (tickData.CurrentTickMillis - tickData.StartedAtMillis) / 1000f;
            timerValue.text = Converter.SecondsToTimeString((int)seconds, showZeroMinutes: true);
        }

        //IHandler
        public void Handle(string session, long timestamp, INetworkPayload payload)
        {
            BattleResultPayload p = (BattleResultPayload)payload;

            // Result codes: 0 when winnerId is null (draw), 1 when it equals this player's
            // ArenaMeID, otherwise 2; ShowResults receives the code as args[0].
            int res = 0; // 0 - draw
            if (p.winnerId != null)
            {
                res = playerData.ArenaMeID == p.winnerId ? 1 : 2;
            }

            stateMachine.SetState(GeneralStates.ShowResults, res);
        }

        //IHandler
        public Type GetPayloadType()
        {
            return typeof(BattleResultPayload);
        }
        #endregion
    }
}
