/*
 * Lets the player drag a build button from the UI onto the 3D battle field to place a building. A
 * one-second press with no drag shows the entity's info panel instead. When a drag begins, the
 * button leaves its slot and a copy takes its place. A preview entity with a pre-building
 * controller is then created. Each drag step raycasts the pointer to a grid cell, moves the
 * preview there and tints it. Ending the drag puts the button back and submits the last cell as a
 * build request. The preview and the dragged object are static, so all handlers share them.
 */
using Adic;
using Core.Game.Network;
using Core.Game.Network.Arena;
using Core.Game.Network.Arena.Requests;
using Core.Game.Network.Common;
using Scripts.Common;
using Scripts.Common.Data;
using Scripts.Common.Helpers;
using Scripts.Scenes.Battle;
using Scripts.Scenes.Battle.GameFieldData;
using Scripts.Scenes.Battle.GUI;
using Scripts.Scenes.Battle.Views;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Scripts.Core
{

    namespace GUI
    {
        public class EntityDragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IPointerUpHandler, IPointerDownHandler, IEndDragHandler
        {
            #region Inject Dependency
            [Inject("ArenaServer")]
            private INetworkManager arenaServer;
            [Inject]
            private IBattleViewFactory battleViewFactory;
            [Inject]
            private IPlayerData playerData;
            [Inject]
            private IFogOfWarSystem fogOfWarSystem;
            [Inject]
            private IGameField gameField;
            #endregion Inject Dependency

            /// <summary>
            /// Points at the dragged button from OnBeginDrag until OnEndDrag sets it back to null.
            /// </summary>
            public static GameObject itemBeingDragged;

            /// <summary>
            /// Grid cell from the latest raycast hit. A miss leaves the old value, and OnEndDrag
            /// submits whatever this holds, which starts as (0,0).
            /// </summary>
            private Vector2Int cellPos;
            /// <summary>
            /// OnEndDrag restores position, parent and sibling index from these three fields.
            /// </summary>
            private Vector3 startPosition;
            private Transform startParent;
            private int startSiblingIndex;
            private GameObject myCopy;

            public event Action OnBeginDragEvent = () => { };
            /// <summary>
            /// Raised with true when a build request is sent and with false when the placement is
            /// rejected.
            /// </summary>
            public event Action<bool> OnPreBuildingPressedButton = (a) => { };

            public void OnPointerDown(PointerEventData ev)
            {
                EntityInfoPanel.Hide();
                // A press becomes a long tap after one second unless OnPointerUp or OnDrag cancels
                // it first.
                Invoke("LongTapNow", 1);
            }
            public void OnPointerUp(PointerEventData ev)
            {
                CancelInvoke("LongTapNow");
            }

            private void LongTapNow()
            {
                // ShowEntityInfo also sets the button's skipClick, so the click produced by the
                // same release is ignored.
                btnActorInfo.ShowEntityInfo();
            }

            public void OnBeginDrag(PointerEventData evData)
            {
                itemBeingDragged = this.gameObject;

                startPosition = this.transform.position;
                startParent = this.transform.parent;
                startSiblingIndex = this.transform.GetSiblingIndex();
                // Lifts the button to its grandparent so it can follow the pointer. The copy made
                // below then fills its old slot.
                this.transform.SetParent(this.transform.parent.parent);

                myCopy = GameObject.Instantiate(this.gameObject);
                myCopy.transform.SetParent(startParent);
                myCopy.transform.localScale = this.transform.localScale;
                myCopy.transform.SetSiblingIndex(startSiblingIndex);
                // The copy stays visible in the slot, but without this component it cannot be
                // dragged itself.
                Destroy(myCopy.GetComponent<EntityDragHandler>());

                // Collected before hiding, so EnableChildrens can reactivate exactly these objects
                // at the end of the drag.
                disableChildrens = GetComponentsInChildren<RectTransform>();
                EnableChildrens(false);

                // The preview is static, so a preview left by any handler is removed and the cell
                // highlights are cleared first.
                DestroyPotentialEntity(true);
                potentialEntity = battleViewFactory.CreateEntityObject(btnActorInfo.Receipt.Id, null);
                // The preview's tint material comes from its first MeshRenderer and stays null
                // when it has none.
                var rd = potentialEntity.GetComponentInChildren<MeshRenderer>();
                if (rd != null)
                {
                    matPotentialEntity = rd.material;
                }

                // DestroyPotentialEntity clears preBContr whenever it removes a preview, so a new
                // controller is normally attached to the new preview here.
                if (preBContr == null)
                {
                    preBContr = battleViewFactory.AttachPreBuildingMode(potentialEntity);
                }
                // DestroyPotentialEntity removes this subscription again.
                preBContr.OnPressButton += PreBContr_OnPressButton;
                OnBeginDragEvent();
            }

            private void PreBContr_OnPressButton(bool createNow, Vector2Int pos)
            {
                RectInt rect = new RectInt(pos, new Vector2Int(Constants.BUILDING_SIZE_WIDTH, Constants.BUILDING_SIZE_HEIGHT));
                // Placement goes ahead only if the fog-of-war system fully shows the whole
                // building footprint.
                createNow = createNow && fogOfWarSystem.TestByShowAll(rect);

                // A missing receipt instance for the button's receipt id also counts as a rejected
                // placement.
                var _rid = playerData.FindReceiptInstance(btnActorInfo.Receipt.Id);
                if (createNow && _rid != null)
                {
                    OnPreBuildingPressedButton(true);
                    // Converted to the server's orientation before sending. The request then takes
                    // the row from y (I) and the column from x (J).
                    pos = CommonHelper.PositionCellToWorldWithInverse(pos, playerData.InverseForMe);

                    arenaServer.Send<MakeBuildingRequestPayload, EmptyRequestPayload>(new MakeBuildingRequest
                    {
                        I = pos.y,
                        J = pos.x,
                        ReceiptId = _rid.id
                    }, (session, ms, payload) =>
                    {
                    });
                }
                else
                {
                    OnPreBuildingPressedButton(false);
                }

                // Both branches end by removing the preview and clearing the highlighted cells.
                DestroyPotentialEntity(true);
            }

            /// <summary>
            /// Removes the preview, unhooks its controller and forgets the tint material. A call
            /// with no preview does nothing unless withClearCells asks to clear the highlights.
            /// </summary>
            private void DestroyPotentialEntity(bool withClearCells = false)
            {
                if (potentialEntity != null)
                {
                    if (preBContr != null)
                    {
                        preBContr.OnPressButton -= PreBContr_OnPressButton;
                        preBContr = null;
                    }
                    DestroyObject(potentialEntity);
                    potentialEntity = null;
                    matPotentialEntity = null;
                }

                if (withClearCells)
                {
                    // An empty rect only switches off the previous highlight, because
                    // ShowCellsForBuilding lights nothing for a zero size.
                    gameField.ShowCellsForBuilding(new RectInt(0, 0, 0, 0));
                }
            }

            public void OnDrag(PointerEventData evData)
            {
                CancelInvoke("LongTapNow");

                // Keeps the button at or above its starting height, so it is never dragged below
                // its slot.
                Vector3 _pos = Input.mousePosition + Constants.DRAGNDROP_FINGER_OFFSET;
                if (_pos.y < startPosition.y)
                {
                    _pos.y = startPosition.y;
                }

                this.transform.position = _pos;
                Vector3 outPos;
                // When the ray hits nothing, the preview stays where it was and cellPos keeps its
                // last value.
                if (GetMousePosToGameFieldPosition(this.transform.position, out outPos))
                {
                    potentialEntity.transform.position = outPos;

                    RectInt rc = new RectInt(cellPos.x, cellPos.y, Constants.BUILDING_SIZE_WIDTH, Constants.BUILDING_SIZE_HEIGHT);
                    bool _test = gameField.TestForUnusedFreeGreenCells(rc);
                    // White means every field cell in the footprint is unlocked and red means at
                    // least one is locked. Alpha 0.3 keeps both translucent.
                    var clr = _test ? Color.white : Color.red;
                    clr.a = 0.3f;
                    matPotentialEntity.SetColor("_Color", clr);
                }
            }

            private bool GetMousePosToGameFieldPosition(Vector3 inPos, out Vector3 outPos)
            {
                outPos = Vector3.zero;
                // The ray goes through the button's own position, which already includes the
                // finger offset, not through the raw pointer.
                var ray = Camera.main.ScreenPointToRay(inPos);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    // A hit on a Cell takes its grid position; hits on other colliders are
                    // converted to grid coordinates.
                    ICell cell = hit.collider.gameObject.GetComponent<Cell>();
                    cellPos = cell != null ? cell.Pos : Vector2Int.zero;
                    if (cell == null)
                    {
                        var position = hit.point;
                        // Hits that are not cells are mapped with a linear formula. For x, a hit
                        // at 0 gives (0 + 5.5) * 1.8 = 9.9, truncated to 9.
                        position.x = (position.x + 4.7f + 0.8f) * 1.8f;
                        // Screen height is clamped to 800..2048 and scaled to 0..1. A height of
                        // 1424 gives 0.5, so inverseK is 2.3.
                        var closeK = (Mathf.Clamp(Screen.height, 800f, 2048f) - 800f) / (2048f - 800f);
                        var inverseK = 2.4f - 0.2f * closeK;

                        position.y = (-position.y - 76.7f) * inverseK;
                        cellPos.x = (int)position.x;
                        cellPos.y = (int)position.y;
                    }

                    // The controller, the cell highlight and the returned world position all use
                    // the same cell. The returned position has z forced to 0.
                    preBContr.SetCurPos(cellPos);
                    RectInt rc = new RectInt(cellPos.x, cellPos.y, Constants.BUILDING_SIZE_WIDTH, Constants.BUILDING_SIZE_HEIGHT);
                    gameField.ShowCellsForBuilding(rc, true);
                    outPos = CommonHelper.PositionBuildingCellToWorld(cellPos, rc.size);
                    outPos.z = 0;
                    return true;
                }

                return false;
            }

            public void OnEndDrag(PointerEventData evData)
            {
                // The copy is destroyed before the button goes back into its old slot, so the slot
                // never holds both.
                DestroyObject(myCopy);
                myCopy = null;

                itemBeingDragged = null;
                this.transform.position = startPosition;
                this.transform.SetParent(startParent);
                this.transform.SetSiblingIndex(startSiblingIndex);
                EnableChildrens(true);

                // Releasing always attempts placement at the last raycast cell. The fog and
                // receipt checks in that method decide whether a request is sent.
                PreBContr_OnPressButton(true, cellPos);
            }

            private ButtonActorInfo btnActorInfo;

            /// <summary>
            /// Static, so one preview and its material are shared by every handler.
            /// </summary>
            static private GameObject potentialEntity;
            static private Material matPotentialEntity;
            private Transform[] disableChildrens;
            private PreBuildingModeController preBContr;

            private void Start()
            {
                this.Inject();
                btnActorInfo = GetComponent<ButtonActorInfo>();
            }

            private void EnableChildrens(bool flag)
            {
                foreach (var rt in disableChildrens)
                {
                    // The root's own transform is skipped so the dragged object stays active while
                    // its children are hidden.
                    if (this.transform == rt) continue;
                    rt.gameObject.SetActive(flag);
                }
            }
        }
    }
}
