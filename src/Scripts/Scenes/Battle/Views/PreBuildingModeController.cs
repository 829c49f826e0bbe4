/*
 * Placement preview for a new building. Start injects dependencies and strips the entity GUI and
 * entity view from this object. It wires the YES and NO buttons to the two press handlers and
 * moves their canvas under rootForUI. Update pins that canvas each frame to this object's screen
 * point. SetCurPos stores the candidate cell and enables YES only for a placeable rect. The
 * handlers report the choice through OnPressButton.
 */
using System;
using Adic;
using Scripts.Common;
using Scripts.Common.Helpers;
using Scripts.Scenes.Battle.GameFieldData;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Scenes.Battle.Views {
    public class PreBuildingModeController : MonoBehaviour {
        /// <summary>
        /// Starts with an empty handler, so raising the event with no subscribers does not throw.
        /// </summary>
        public event Action<bool, Vector2Int> OnPressButton = (a, b) => { };

        [Inject] private IGameField gameField;
        [Inject] private IFogOfWarSystem fogOfWarSystem;
        [Inject] private IBattleViewFactory battleViewFactory;

        public Transform rootForUI;
        private Camera cameraUI;
        private Transform canvasBuildingUI;

        private Button buttonYes;

        private Vector2Int currentPos;

        /// <summary>
        /// Before Start has found the YES button, only the position is stored and interactivity is
        /// not updated.
        /// </summary>
        public void SetCurPos(Vector2Int pos) {
            currentPos = pos;
            bool testResult = false;
            if (buttonYes != null) {
                var rect = new RectInt(currentPos, new Vector2Int(Constants.BUILDING_SIZE_WIDTH, Constants.BUILDING_SIZE_HEIGHT));
                // YES is enabled only if every cell is free and green and the fog-of-war system
                // reports the whole rect as revealed.
                testResult = gameField.TestForUnusedFreeGreenCells(rect) && fogOfWarSystem.TestByShowAll(rect);
                buttonYes.interactable = testResult;
            }
        }

        private void Start() {
            this.Inject();

            cameraUI = Camera.main;

            var canvasEntityGUI = transform.Find("CanvasEntityGUI");
            if (canvasEntityGUI != null) {
                canvasEntityGUI.gameObject.SetActive(false);
            }

            var view = transform.GetComponent<BaseEntityView>();
            if (view != null) {
                // Removes the entity view so only placement behaviour remains on this object.
                Destroy(view);
            }

            var buttonNoTransform = transform.Find("CanvasBuildingYESNO/ButtonNO");
            if (buttonNoTransform != null) {
                buttonNoTransform.GetComponent<ButtonMessage>().target = gameObject;
                buttonNoTransform.GetComponent<ButtonMessage>().targetFunc = "OnPressedNO";
            }

            var buttonYesTransform = transform.Find("CanvasBuildingYESNO/ButtonYES");
            if (buttonYesTransform != null) {
                buttonYes = buttonYesTransform.gameObject.GetComponent<Button>();
                buttonYesTransform.GetComponent<ButtonMessage>().target = gameObject;
                buttonYesTransform.GetComponent<ButtonMessage>().targetFunc = "OnPressedYES";
            }

            canvasBuildingUI = transform.Find("CanvasBuildingYESNO");
            if (canvasBuildingUI != null) {
                // The canvas no longer follows this transform once reparented, so Update
                // repositions it and OnDestroy must destroy it explicitly; scale is reset because
                // reparenting keeps world scale.
                canvasBuildingUI.SetParent(rootForUI);
                canvasBuildingUI.localScale = Vector3.one;
            }
        }

        private void Update() {
            if (canvasBuildingUI != null) {
                Vector3 worldToScreenPos = cameraUI.WorldToScreenPoint(transform.position);
                // Each frame places the canvas at the pixel position that WorldToScreenPoint
                // returns for this object.
                canvasBuildingUI.position = worldToScreenPos;
            }
        }

        public void OnPressedNO() {
            battleViewFactory.PlaySound(BattleSound.Click);
            // Cancelling carries no position.
            OnPressButton(false, Vector2Int.zero);
        }

        public void OnPressedYES() {
            battleViewFactory.PlaySound(BattleSound.Click);
            OnPressButton(true, currentPos);
        }

        private void OnDestroy() {
            if (canvasBuildingUI != null) {
                DestroyObject(canvasBuildingUI.gameObject);
                canvasBuildingUI = null;
            }
        }
    }
}
