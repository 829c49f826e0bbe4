/*
 * A single-instance info panel for the selected unit or building. Start injects dependencies,
 * stores the component in the static _instance and hides it, and the static Show and Hide then act
 * on that instance, so they rely on Start having run. Show treats an item whose Type is "UNIT" as
 * a unit and anything else as a building, fills the matching block and makes the panel visible.
 */
using UnityEngine;
using UnityEngine.UI;
using Adic;
using Scripts.Common.Data;
using Scripts.Common.Helpers;
using Scripts.Scenes.Battle.Views;

namespace Scripts.Scenes.Battle.GUI
{
    /// <summary>
    /// Инфо панель об юните или здании - слоты и т.д...
    /// </summary>
    public class EntityInfoPanel : MonoBehaviour
    {
        public static EntityInfoPanel Instance { get { return _instance; } }
        static EntityInfoPanel _instance = null;

        [Inject]
        IGameData gameData;

        [Inject]
        IBattleViewFactory battleViewFactory;

        #region Вложенные объекты
        [SerializeField]
        GameObject unitBlock;

        [SerializeField]
        GameObject buildingBlock;

        [SerializeField]
        Text unitName;

        [SerializeField]
        Text unitHealth;

        [SerializeField]
        Text unitStrength;

        [SerializeField]
        Text unitDesc;

        [SerializeField]
        Text buildingProducePrice;

        [SerializeField]
        Image[] slotImages;
        #endregion

        /// <summary>
        /// Shows the unit block and hides the building block. The health label is filled from the
        /// "hitPoints" value.
        /// </summary>
        public void ShowUnitInfo(ItemData item)
        {
            buildingBlock.SetActive(false);
            unitBlock.SetActive(true);

            // The cast throws InvalidCastException if a unit item carries a different condition
            // type.
            PropsCondition cond = (PropsCondition)item.Condition;
            unitName.text = cond.GetVarValue("name");
            unitHealth.text = cond.GetVarValue("hitPoints");
        }

        public void ShowBuildingInfo(ItemData item)
        {
            buildingBlock.SetActive(true);
            unitBlock.SetActive(false);

            BuildingCondition cond = (BuildingCondition)item.Condition;
            long[] receipts = cond.produceReceipts;

            // Slot i shows receipt i's product icon, and slots past the receipt count are hidden;
            // with 4 slots and 2 receipts, slots 0 and 1 are shown and 2 and 3 hidden. A slot
            // whose receipt or entity data is not found stays visible with its earlier sprite.
            for (int i = 0; i < slotImages.Length; i++)
            {
                slotImages[i].gameObject.SetActive(i < receipts.Length);

                if (i >= receipts.Length)
                {
                    continue;
                }

                ItemData receipt = gameData.FindReceipt(receipts[i]);

                if (receipt == null)
                {
                    continue;
                }

                // The receipt's produceTypeId selects the entity data whose colorIcon becomes the
                // slot sprite.
                long entityTypeId = ((ReceiptCondition)receipt.Condition).produceTypeId;
                EntityData ed = battleViewFactory.GetEntityData(entityTypeId);

                if (ed != null)
                {
                    slotImages[i].sprite = CommonHelper.CreateSprite(ed.colorIcon);
                }
            }
        }

        public static void Show(ItemData item)
        {
            bool isUnit = item.Type == "UNIT";

            if (isUnit)
            {
                _instance.ShowUnitInfo(item);
            }
            else
            {
                _instance.ShowBuildingInfo(item);
            }

            _instance.gameObject.SetActive(true);
        }

        public static void Hide()
        {
            _instance.gameObject.SetActive(false);
        }

        // Use this for initialization
        void Start()
        {
            this.Inject();
            _instance = this;
            gameObject.SetActive(false);
        }
    }
}
