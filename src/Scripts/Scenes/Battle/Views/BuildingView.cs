/*
 * Building view that claims its footprint on the game field for its lifetime. FirstUpdate injects
 * dependencies and attaches the dirt decoration, then builds the occupied grid rect from the
 * server cell and mirrors it for an inverted player. It locks that rect, and OnDestroy releases
 * the same rect. Only the player's own buildings get an enabled collider, a player-data
 * registration and a fog-of-war plane. An UNDER_CONSTRUCTION process on an own building drives
 * BuildingNow.
 */
using Core.Game.Network.Arena;
using Scripts.Common;
using Scripts.Common.Data;
using Scripts.Common.Helpers;
using Scripts.Scenes.Battle.GameFieldData;
using Scripts.Scenes.Battle.Views.ViewProcesses;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace Scripts.Scenes.Battle.Views {
    public class BuildingView : BaseEntityView {
        [SerializeField] private Transform model;

        private GameObject selObj;

        private GameObject buildingDirt;

        private bool buildingNow;

        public override bool BuildingNow {
            get { return buildingNow; }
        }

        private RectInt myRect;

        /// <summary>
        /// The selection marker is created on the first call and afterwards only toggled.
        /// </summary>
        public override void Select(bool flag) {
            if (selObj == null) {
                selObj = battleViewFactory.AttachSelectedObject(transform);
            }

            selObj.SetActive(flag);
        }

        public override void UpdateView(long timestamp, ActorDto ent) {
            base.UpdateView(timestamp, ent);
        }

        protected override void SetVisible(bool flag) {
            base.SetVisible(flag);
            model.gameObject.SetActive(flag);
            // buildingDirt is used without a null check, so FirstUpdate must have created it
            // before any call.
            buildingDirt.SetActive(flag);
        }

        public override void FirstUpdate(IPlayerData pd, ActorDto ent) {
            // Fills injected fields before battleViewFactory is used on the next line.
            this.Inject();
            // Created before the base call so it already exists if SetVisible runs during that
            // step.
            buildingDirt = battleViewFactory.AttachEntityAddition(transform, BattleEntityAddition.BuildingDirt);

            base.FirstUpdate(pd, ent);
            // Column j becomes x and row i becomes y; a missing coordinate counts as 0.
            myRect = new RectInt(ent.j ?? 0, ent.i ?? 0, Constants.BUILDING_SIZE_WIDTH, Constants.BUILDING_SIZE_HEIGHT);

            if (pd.InverseForMe) {
                // Mirrors the origin across the grid as size - coordinate - 2; for example, x = 3
                // on a 20-wide grid gives 15.
                myRect.x = Constants.SERVER_GRID_WIDTH - myRect.x - 1 - 1;
                myRect.y = Constants.SERVER_GRID_HEIGHT - myRect.y - 1 - 1;
            }

            // OnDestroy calls this with false on the same mirrored rect to free the cells again.
            gameField.LockCells(myRect, true, true);

            // OnMouseDown needs an enabled collider, so foreign buildings cannot be clicked.
            GetComponent<Collider>().enabled = My;
            SetupModelDirection(pd, ent);
            AutoSelectForMainBuiding(ent);

            if (My) {
                pd.AddEntity(this);
                fowPlane = battleViewFactory.AttachEntityAddition(transform, BattleEntityAddition.FOWPlane);
            }

            if (fowPlane != null) {
                fowPlane.GetComponent<FOWPlaneController>().MyPlane = My;
                fowPlane.GetComponent<FOWPlaneController>().ScaleFactor = 1f;
            }
        }

        /// <summary>
        /// Selects an own building whose item subtype is MAIN_BUILDING; with no item data nothing
        /// is selected.
        /// </summary>
        public void AutoSelectForMainBuiding(ActorDto ent) {
            bool selectNow = false;
            var itemData = gameData.FindItem(typeId);
            selectNow = itemData != null && itemData.SubType == "MAIN_BUILDING";

            if (selectNow && My) {
                SetOnClickNow(ent);
            }
        }

        private void OnMouseDown() {
            // Ignores clicks before an entity is set and clicks on foreign buildings.
            if (entity == null || !My) {
                return;
            }

            SetOnClickNow(entity);
        }

        protected override void OnInitProcess(IViewProcess process) {
            base.OnInitProcess(process);

            if (!My) {
                return;
            }

            // BuildingNow stays false for foreign buildings, because they return above.
            if (process.Type == "UNDER_CONSTRUCTION") {
                buildingNow = true;
            }
        }

        protected override void OnDestroyProcess(IViewProcess process) {
            base.OnDestroyProcess(process);

            if (!My) {
                return;
            }

            if (process.Type == "UNDER_CONSTRUCTION") {
                buildingNow = false;
            }
        }

        protected override void OnDestroy() {
            base.OnDestroy();

            if (gameField != null) {
                gameField.LockCells(myRect, false, true);
            }
        }

        private void SetupModelDirection(IPlayerData pd, ActorDto ent) {
            if (model == null) {
                return;
            }

            // Both branches reduce to not My, so only foreign building models are turned 180
            // degrees, whichever side is inverted.
            bool flipZ =
                pd.InverseForMe && !My ||
                (!pd.InverseForMe && !My);

            if (flipZ) {
                model.Rotate(new Vector3(0, 180, 0));
            }
        }
    }
}
