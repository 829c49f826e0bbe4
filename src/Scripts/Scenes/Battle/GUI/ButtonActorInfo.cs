/*
 * Drives one build or produce button. It loads the icons from the receipt's produced type and
 * shows the price. Every half second it recomputes whether the button is enabled from the receipt
 * condition, the owning entity's production queue and any construction in progress. A click either
 * raises OnClick or shows the blocking reason in the making info panel. A long tap, started by the
 * drag handler, shows entity info and makes the next click be skipped. Buttons for unit items lose
 * their drag handler. The owning entity view is dropped when it reports its destruction.
 */
using Adic;
using Scripts.Common.Data;
using Scripts.Common.Helpers;
using Scripts.Core.GUI;
using Scripts.Scenes.Battle.Views;
using Scripts.Scenes.Battle.Views.ViewProcesses;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Scenes.Battle.GUI
{
    public class ButtonActorInfo : MonoBehaviour
    {
        #region Inject Dependency
        [Inject]
        private IGameData gameData;

        [Inject]
        private IPlayerData playerData;

        [Inject]
        private IBattleViewFactory battleViewFactory;

        [Inject]
        private MakingInfoPanel makingInfoPanel;
        #endregion Inject Dependency

        [SerializeField]
        private Text[] prices;
        [SerializeField]
        private Image iconColor;
        [SerializeField]
        private GameObject bottomBackline;
        [SerializeField]
        private GameObject price;
        [SerializeField]
        private Image iconBW;
        [SerializeField]
        private GameObject disableIconMoneys;
        [SerializeField]
        private GameObject disableIconProduce;

        public event Action OnClick = () => { };

        /// <summary>
        /// Must be set before Start runs, because InitButtonData reads its condition there.
        /// </summary>
        public ItemData Receipt;

        /// <summary>
        /// The entity whose production this button feeds. When it is null, the queue and
        /// construction checks are skipped.
        /// </summary>
        public IEntityView EntityView;

        public int Price;

        public bool MeEnabled;
        public bool NotEnoughMoney;
        public bool BuildOtherBefore;
        public bool MakingQueueIsFull;
        
        private EntityDragHandler dragHandler;
        private ReceiptCondition receiptCondition;
        private Button meButton;

        private UnitMakingProcess unitMakingProcess;

        private bool meUnderConstruction;

        public void SendClick()
        {
            // A long tap sets this flag, so the click that follows the same release is swallowed
            // once.
            if (skipClick)
            {
                skipClick = false;
                return;
            }

            // Ignored silently, without the click sound, while the entity is under construction.
            if (meUnderConstruction) return;

            battleViewFactory.PlaySound(BattleSound.Click);

            if (unitMakingProcess != null)
            {
                // The queue holds at most 3 units; the counter goes up when an enabled button's
                // click is accepted, not when the server confirms.
                if (unitMakingProcess.CountUnitsInQueue >= 3)
                {
                    makingInfoPanel.ShowInfo(MakingInfoPanel.InfoText.QueueMaxLimit);
                    return;
                }
                if (MeEnabled)
                {
                    ++unitMakingProcess.CountUnitsInQueue;
                }
            }

            if (!MeEnabled)
            {
                // When disabled, money is reported first and then the missing prerequisite. With
                // neither flag set the reason shown is the queue limit.
                MakingInfoPanel.InfoText t = NotEnoughMoney
                    ? MakingInfoPanel.InfoText.NotEnoughMoney
                    : BuildOtherBefore
                    ? MakingInfoPanel.InfoText.OtherBuildBefore
                    : MakingInfoPanel.InfoText.QueueMaxLimit;
                makingInfoPanel.ShowInfo(t);
            }
            else
            {
                OnClick();
            }
        }

        private bool skipClick = false;

        public void ShowEntityInfo()
        {
            // Set before the info panel appears, so SendClick ignores the click produced by the
            // same release.
            skipClick = true;

            // A new long tap restarts the two-second hide timer instead of adding a second one.
            CancelInvoke("HideEntityInfo");
            var _item = gameData.FindItem(receiptCondition.produceTypeId);
            EntityInfoPanel.Show(_item);
            Invoke("HideEntityInfo", 2);
        }

        private void HideEntityInfo()
        {
            EntityInfoPanel.Hide();
        }

        private bool CanMakeMoreUnits()
        {
            if (EntityView == null) return true;

            if (unitMakingProcess == null && EntityView != null)
            {
                // Looked up once from the entity's GameObject and then kept.
                unitMakingProcess = (EntityView as MonoBehaviour).GetComponent<UnitMakingProcess>();
            }
            if (unitMakingProcess == null)
            {
                return true;
            }

            if (unitMakingProcess.CountUnitsInQueue >= 3)
            {
                return false;
            }

            return true;
        }

        private void DisableEnableUpdate()
        {
            // Enabled requires the receipt condition to be complete, the queue not to be full and
            // no construction in progress, checked in that order.
            MeEnabled = Receipt.Condition.IsComplete(playerData);

            MakingQueueIsFull = !CanMakeMoreUnits();
            MeEnabled = MeEnabled && !MakingQueueIsFull;

            if (EntityView != null)
            {
                UnderConstructionProcess under = (EntityView as MonoBehaviour).GetComponent<UnderConstructionProcess>();
                if (under)
                    MeEnabled = false;

                meUnderConstruction = under != null;
            }

            iconColor.gameObject.SetActive(MeEnabled);
            bottomBackline.SetActive(MeEnabled);
            price.SetActive(MeEnabled);
            iconBW.gameObject.SetActive(!MeEnabled);

            if (MeEnabled)
            {
                disableIconMoneys.SetActive(false);
                disableIconProduce.SetActive(false);

                NotEnoughMoney = false;
                BuildOtherBefore = false;
                MakingQueueIsFull = false;
            }
            else
            {
                NotEnoughMoney = false;
                // The reason flags come from the first two condition inputs, money from index 0
                // and the prerequisite from index 1. A missing input leaves its flag false, and
                // construction leaves both false.
                if (!meUnderConstruction && receiptCondition.Inputs.Length > 0)
                {
                    NotEnoughMoney = !receiptCondition.Inputs[0].IsComplete(playerData);
                }

                BuildOtherBefore = false;
                if (!meUnderConstruction && receiptCondition.Inputs.Length > 1)
                {
                    BuildOtherBefore = !receiptCondition.Inputs[1].IsComplete(playerData);
                }

                disableIconMoneys.SetActive(NotEnoughMoney);
                disableIconProduce.SetActive(BuildOtherBefore);
            }

            if (dragHandler != null)
            {
                // Dragging a building is possible only while the button is enabled.
                dragHandler.enabled = MeEnabled;
            }
        }

        private void Start()
        {
            this.Inject();

            InitButtonData();
            // For unit items InitButtonData has already called Destroy on this component. Unity
            // removes it at the end of the frame, after which the null check in
            // DisableEnableUpdate skips it.
            dragHandler = GetComponent<EntityDragHandler>();
            meButton = GetComponent<Button>();
            meButton.onClick.AddListener(SendClick);
            if (EntityView != null)
            {
                EntityView.OnDestroyMe += EntityView_OnDestroyMe;
            }
            // Refreshed once right away and then every 0.5 seconds, so the button is correct
            // before the first repeat.
            DisableEnableUpdate();
            InvokeRepeating("DisableEnableUpdate", 0.5f, 0.5f);

            //Price
            foreach (var prc in prices)
            {
                prc.text = string.Empty + Price;
            }
        }

        private void EntityView_OnDestroyMe(IEntityView myEntity)
        {
            EntityView.OnDestroyMe -= EntityView_OnDestroyMe;
            // Without the entity, CanMakeMoreUnits returns true and the construction check is
            // skipped.
            EntityView = null;
        }

        private void OnDestroy()
        {
            // Stops the repeating refresh and removes the listeners added in Start, so nothing
            // calls into this destroyed button.
            CancelInvoke("DisableEnableUpdate");
            if (meButton != null)
            {
                meButton.onClick.RemoveAllListeners();
            }
            if (EntityView != null)
            {
                EntityView.OnDestroyMe -= EntityView_OnDestroyMe;
                EntityView = null;
            }
        }

        private void InitButtonData()
        {
            receiptCondition = (ReceiptCondition)Receipt.Condition;
            long producedTypeId = receiptCondition.produceTypeId;
            var entityData = battleViewFactory.GetEntityData(producedTypeId);
            if (entityData == null)
            {
                // An unknown produced type leaves the icons unset and keeps the drag handler even
                // for units.
                Debug.LogError("Cannot init button data. TypeId - " + producedTypeId);
                return;
            }

            iconColor.sprite = CommonHelper.CreateSprite(entityData.colorIcon);
            iconBW.sprite = CommonHelper.CreateSprite(entityData.bwIcon);

            ItemData _item = gameData.FindItem(producedTypeId);
            // Units cannot be dragged onto the field, so their buttons keep only click behaviour.
            if (_item.Type == "UNIT")
            {
                Destroy(GetComponent<EntityDragHandler>());
            }
        }
    }
}
