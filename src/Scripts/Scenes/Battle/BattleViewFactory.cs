/*
 * Builds the battle's scene objects from prefabs and data assigned in the inspector and hands them
 * back to callers. These are entity models with their GUI addition, process components, making and
 * construction animations, build and upgrade buttons, placement cell highlights, selection
 * markers, mining pop-ups and sounds. Enum values for sounds and entity additions index straight
 * into serialized arrays, so inspector order must follow enum order. Entity type ids are first
 * resolved through the game data receipts to the type a receipt produces, then matched to an
 * EntityData entry by TypeId. The injected player and game data are filled in Start, so entity
 * creation must come after it.
 */
using Adic;
using Scripts.Common.Data;
using Scripts.Common.Helpers;
using Scripts.Scenes.Battle.Common;
using Scripts.Scenes.Battle.GUI;
using Scripts.Scenes.Battle.Views;
using Scripts.Scenes.Battle.Views.ViewProcesses;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Core.Game.Network.Arena;
using Scripts.Common;
using Array = System.Array;
using Scripts.Core.SfxHelper;

namespace Scripts.Scenes.Battle
{
    public class BattleViewFactory : MonoBehaviour, IBattleViewFactory
    {
        [Inject]
        private IPlayerData playerData;

        [Inject]
        private IGameData gameData;

        /// <summary>
        /// Index 0 is used for unit making and index 1 for construction; see CreateMakingAnimation.
        /// </summary>
        [SerializeField]
        private GameObject[] processAnimations;

        /// <summary>
        /// Indexed by the resource index passed to ShowCreateMiningBlockInfo.
        /// </summary>
        [SerializeField]
        private GameObject[] miningEffects;

        [SerializeField]
        private GameObject buttonCreateEntity;

        [SerializeField]
        private GameObject buttonUpgradeEntity;

        [SerializeField]
        private GameObject downPanelLocker;


        [SerializeField]
        private GameObject buttonPlaceForBuilding;

        [SerializeField]
        private GameObject selectedBuildingPrefab;

        /// <summary>
        /// Indexed by BattleEntityAddition; a null slot makes AttachEntityAddition return null.
        /// </summary>
        [SerializeField]
        private GameObject[] entityAdditionPrefabs;


        /// <summary>
        /// Indexed by BattleSound value.
        /// </summary>
        [SerializeField]
        private SoundWrapper[] sounds;

        [SerializeField]
        private GameObject preBuildingBlockPrefab;

        [SerializeField]
        private Material preBuildingMaterial;

        /// <summary>
        /// Searched by TypeId in GetEntityData; when TypeIds repeat, the first entry wins.
        /// </summary>
        [SerializeField]
        private EntityData[] entityData;

        [SerializeField]
        private Transform rootForBuilding;

        [SerializeField]
        private Transform rootForCreateButtons;

        [SerializeField]
        private Transform rootForPreBuildingUI;


        public BattleViewFactory()
        {
        }



        public void PlaySound(BattleSound bSound)
        {
            int index = (int)bSound;
            // Values outside the array are ignored silently rather than throwing.
            if (index <0 || index >= sounds.Length)
            {
                return;
            }
            sounds[index].Play(0);
        }

        public GameObject AttachEntityAddition(Transform forEntity, BattleEntityAddition entAddition )
        {
            GameObject entAdditionObj = null;
            int index = (int)entAddition;
            // Out-of-range values and empty slots both return null, so callers must check the
            // result.
            if (index < 0 || index >= this.entityAdditionPrefabs.Length)
            {
                return entAdditionObj;
            }

            var prefab = this.entityAdditionPrefabs[index];
            if (prefab == null)
            {
                return entAdditionObj;
            }

            // The addition is parented under the entity as its first child and fitted to its world
            // transform with layers replaced, as the helper flags request.
            entAdditionObj = forEntity.Instantiate(prefab, forcedSiblingFirst: true, forcedWorldTransformFit: true,forceReplaceLayers:true);
            return entAdditionObj;
        }



        public EntityData GetEntityData(long typeId)
        {

            // Array.Find returns null for this class type when no entry matches.
            return Array.Find<EntityData>(this.entityData, (EntityData eud) => { return eud.TypeId == typeId; });
        }


        public PreBuildingModeController AttachPreBuildingMode(GameObject preBuildingObject)
        {
            PreBuildingModeController pbmc = preBuildingObject.AddComponent<PreBuildingModeController>();
            pbmc.rootForUI = this.rootForPreBuildingUI;
            // Only the first MeshRenderer found among the children is tinted.
            MeshRenderer mr = preBuildingObject.GetComponentInChildren<MeshRenderer>();
            if (mr != null)
            {
                // Reading renderer.material gives this renderer its own material instance, so
                // copying the pre-building properties leaves the shared material asset untouched.
                mr.material.CopyPropertiesFromMaterial(this.preBuildingMaterial);
            }
            return pbmc;
        }


        public void ShowCreateMiningBlockInfo(Transform tr, Vector3 pos, int resIndex, int resSize)
        {
            GameObject block = tr.Instantiate(this.miningEffects[resIndex], forcedSiblingFirst: true, forcedWorldTransformFit: false, forceReplaceLayers: false);
            // The pop-up sits 10 units above the given world position, and the instance is not
            // returned.
            block.transform.position = pos + new Vector3(0, 10f, 0);
            Transform tr2 = block.transform.Find("root/Text");
            if (tr2 != null)
            {
                // A resource amount of 25 shows as "+25"; without a root/Text child no label is
                // set.
                tr2.GetComponent<Text>().text = "+" + resSize;
            }

        }


        public IViewProcess AttachProcess(GameObject entityView, string processId, Dictionary<string,object> prStates)
        {
            IViewProcess vp = null;

            // A missing processType key throws KeyNotFoundException; the value is matched by its
            // string form.
            string processType = prStates["processType"].ToString();

            switch(processType)
            {
                case "PERMANENT_MINING": vp = entityView.AddComponent<PermanentMiningProcess>(); break;
                case "UNDER_CONSTRUCTION": vp = entityView.AddComponent<UnderConstructionProcess>(); break;
                // All three unit logic variants share one process component.
                case "UNIT_BASIC_LOGIC":
                case "UNIT_FALCONER_LOGIC":
                case "UNIT_HOUNDMASTER_LOGIC": vp = entityView.AddComponent<UnitBasicLogicProcess>(); break;
                case "MAKING_UNIT_CANNON": vp = entityView.AddComponent<MakingUnitCannonProcess>(); break;
                case "MAKING_UNIT": vp = entityView.AddComponent<UnitMakingProcess>(); break;

                default:
                    // Unknown types still get a BaseViewProcess, so callers always receive a
                    // component, and the type name is logged.
                    vp = entityView.AddComponent<BaseViewProcess>();
                    Debug.Log("Unknown process type: " + processType);
                    break;
            }

            return vp;
        }



        public GameObject CreateMakingAnimation(Transform tr, string processType)
        {
            if (processType == "MAKING_UNIT" || processType == "MAKING_UNIT_CANNON")
            {
                // Both making process types use the same animation prefab.
                var obj = tr.Instantiate(this.processAnimations[0], forcedSiblingFirst: true, forcedWorldTransformFit: false, forceReplaceLayers: true);
                if (obj.transform.position.x < 0)
                {
                    // hack: сдвигаем левый чебурашек вправо в связи с тем, что он сильно торчат за угол юнита-построителя.
                    float k = -obj.transform.position.x * 0.10f;
                    // The shift is 10% of the distance left of zero, along the object's own x
                    // axis: at x = -4 it moves by 0.4.
                    obj.transform.Translate(k, 0, 0);
                }
                return obj;
            }
            else if (processType == "UNDER_CONSTRUCTION")
            {
                return tr.Instantiate(this.processAnimations[1], forcedSiblingFirst: true, forcedWorldTransformFit: false, forceReplaceLayers: true);
            }
            else
            {
                // Any other process type throws, so callers may pass only MAKING_UNIT,
                // MAKING_UNIT_CANNON or UNDER_CONSTRUCTION.
                throw new NotImplementedException();
            }
        }


        public Button CreateEntityButton(ItemData receiptItem )
        {
            ReceiptCondition rc = (ReceiptCondition)receiptItem.Condition;
            // The price is the first receipt input's value truncated to int; a receipt with no
            // inputs throws here.
            int price = (int)rc.Inputs[0].Value;

            Button b = null;
            GameObject obj = rootForCreateButtons.Instantiate(buttonCreateEntity, forcedSiblingFirst: false, forcedWorldTransformFit: false, forceReplaceLayers: false);
            // Width and height get the same value, so the button is square at every screen ratio.
            obj.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, CommonHelper.GetValueFromScreenRatio(170, 232));
            obj.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, CommonHelper.GetValueFromScreenRatio(170, 232));
            b = obj.GetComponent<Button>();
            // Receipt and price travel with the button on its ButtonActorInfo component.
            obj.GetComponent<ButtonActorInfo>().Receipt = receiptItem;
            obj.GetComponent<ButtonActorInfo>().Price = price;
            
            return b;
        }

        public Button CreateUpgradeButton(ActorDto actor)
        {
            GameObject obj = rootForCreateButtons.Instantiate(buttonUpgradeEntity, forcedSiblingFirst: false, forcedWorldTransformFit: false, forceReplaceLayers: false);
            // Sized like the create buttons and parented under the same root.
            obj.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, CommonHelper.GetValueFromScreenRatio(170, 232));
            obj.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, CommonHelper.GetValueFromScreenRatio(170, 232));
            return obj.GetComponent<Button>();
        }


        public GameObject CreateCellLight(Transform tr)
        {
            return tr.Instantiate(this.buttonPlaceForBuilding, forcedSiblingFirst: false, forcedWorldTransformFit: false, forceReplaceLayers: false);
        }


        public GameObject AttachSelectedObject(Transform tr)
        {
            return tr.Instantiate(this.selectedBuildingPrefab, forcedSiblingFirst: true, forcedWorldTransformFit: true, forceReplaceLayers: true);
        }


        

        public IEntityView CreateEntityView(ActorDto ent)
        {
            if (ent == null)
            {
                return null;
            }
            IEntityView ev = null;

            /* Calc world position of a building (based on Matrix Position)*/
            GameObject object3D = CreateEntityObject(ent.typeId.GetValueOrDefault(), this.rootForBuilding);
            // A type with no entity data has no model, and so no view.
            if (object3D == null)
            {
                return null;
            }

            // Grid column j becomes x and row i becomes y; missing values default to 0.
            Vector2Int pos = new Vector2Int(ent.j.GetValueOrDefault(), ent.i.GetValueOrDefault());
            // Every entity view is placed with a fixed 2 by 2 cell footprint, whatever its type.
            Vector2Int sizes = new Vector2Int(Constants.BUILDING_SIZE_WIDTH, Constants.BUILDING_SIZE_HEIGHT);
            // The cell goes through the player's InverseForMe setting before it is converted to
            // world space.
            pos = CommonHelper.PositionCellToWorldWithInverse(pos, playerData.InverseForMe);
            object3D.transform.position = CommonHelper.PositionBuildingCellToWorld(pos, sizes);
            // Returns null if the prefab has no BaseEntityView component.
            ev = object3D.GetComponent<BaseEntityView>();

            return ev;
        }

        public GameObject CreateEntityObject(long typeId, Transform root = null )
        {
            if (root == null)
            {
                root = this.rootForBuilding;
            }

            ItemData itemData = null;
            // A receipt id is swapped for the type id it produces, so a build receipt yields the
            // model of what it builds; plain item ids pass through unchanged.
            ItemData idRec = gameData.FindReceipt(typeId);
            if (idRec == null)
            {
                itemData = gameData.FindItem(typeId);
            }
            else
            {
                typeId = ((ReceiptCondition)idRec.Condition).produceTypeId;
                itemData = gameData.FindItem(typeId);
            }


            EntityData eudata = this.GetEntityData(typeId);
            if (eudata == null)
            {
                // The logged type id is the resolved one, after any receipt swap.
                Debug.LogError("Cannot find building or unit entity data. TypeId - " + typeId);
                return null;
            }


            GameObject object3D = root.Instantiate(eudata.prefab, forcedSiblingFirst: true, forcedWorldTransformFit: false, forceReplaceLayers: false);
            if (object3D == null)
            {
                return null;
            }
            // Every created entity gets the GUI addition as its first child.
            this.AttachEntityAddition(object3D.transform, BattleEntityAddition.GUI);

            return object3D;
        }

        void Start()
        {
            MonoInjectionExtension.Inject(this);
        }
    }
}
