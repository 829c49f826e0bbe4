/*
 * While the mouse is held on this object's collider, each frame casts a ray from the main camera
 * through the offset pointer position and snaps the object to the building cell under it. A hit on
 * a Cell uses that cell's Pos, and any other collider has its hit point converted to a cell by a
 * fixed formula. Each conversion also passes the cell to the sibling PreBuildingModeController and
 * highlights the footprint on the injected game field, so Start must run before the first drag.
 */
using UnityEngine;
using Adic;
using Scripts.Scenes.Battle.Views;
using Scripts.Common.Data;
using Scripts.Scenes.Battle.GameFieldData;

namespace Scripts.Core.GUI
{
    public class EntityDragHandlerOnField : MonoBehaviour
    {
        [Inject]
        IGameField gameField;

        /// <summary>
        /// Set by OnMouseDown and cleared by OnMouseUp; Update moves the object only while it is
        /// true.
        /// </summary>
        bool moveModeNow;
        Scripts.Scenes.Battle.Views.PreBuildingModeController preBContr;

        void OnMouseDown()
        {
            moveModeNow = true;
        }

        // Update is called once per frame
        void Update()
        {

            if (moveModeNow)
            {
                Vector3 pos = Input.mousePosition + Scripts.Common.Constants.DRAGNDROP_FINGER_OFFSET;
                Vector3 posInGameField = Vector3.zero;
                // If the ray hits nothing, the object stays where it was this frame.
                if (GetMousePosToGameFieldPosition(pos, out posInGameField))
                {
                    transform.position = posInGameField;
                }
            }
        }

        void OnMouseUp()
        {
            moveModeNow = false;
        }

        /// <summary>
        /// Returns true on any collider hit, with outPos at the cell-aligned world position and z
        /// zeroed.
        /// </summary>
        bool GetMousePosToGameFieldPosition(Vector3 inPos, out Vector3 outPos)
        {
            outPos = Vector3.zero;

            Ray ray = Camera.main.ScreenPointToRay(inPos);

            RaycastHit hit;

            if (Physics.Raycast(ray, out hit))
            {
                Vector2Int convertedXY = Vector2Int.zero;
                Scripts.Scenes.Battle.GameFieldData.ICell cell = hit.collider.gameObject.GetComponent<Scripts.Scenes.Battle.GameFieldData.Cell>();

                if (cell == null)
                {
                    Vector3 posHit = hit.point;

                    // Convert to cell pos:
                    posHit.x = (posHit.x + 4.7f + 0.8f) * 1.8f;
                    // Screen height is clamped to 800..2048, so kScale falls from 2.4 to 2.2; a
                    // 1424-pixel screen gives 624 / 1248 = 0.5 and kScale 2.3.
                    float kWidth = Mathf.Clamp(Screen.height, 800, 2048) - 800f;
                    float kRatio = kWidth / 1248f;
                    float kScale = 2.4f - 0.2f * kRatio;
                    posHit.y = (-posHit.y - 76.7f) * kScale;

                    // The casts truncate toward zero rather than flooring.
                    convertedXY.x = (int)posHit.x;
                    convertedXY.y = (int)posHit.y;
                }
                else
                {
                    convertedXY = cell.Pos;
                }

                preBContr.SetCurPos(convertedXY);
                RectInt range = new RectInt(convertedXY, new Vector2Int(Scripts.Common.Constants.BUILDING_SIZE_WIDTH, Scripts.Common.Constants.BUILDING_SIZE_HEIGHT));
                gameField.ShowCellsForBuilding(range, true);

                outPos = Scripts.Common.Helpers.CommonHelper.PositionBuildingCellToWorld(convertedXY, range.size);
                outPos.z = 0f;
                return true;
            }

            return false;
        }

        // Use this for initialization
        void Start()
        {
            this.Inject();
            preBContr = GetComponent<Scripts.Scenes.Battle.Views.PreBuildingModeController>();
        }
    }
}
