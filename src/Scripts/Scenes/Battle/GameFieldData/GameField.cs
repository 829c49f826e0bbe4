/*
 * Keeps the battle field's cell grid and one view per server actor in step with arena ticks. On
 * each tick it removes views of vanished actors, creates views for new ones, clears fog and
 * updates every view, then passes the tick to player data. Cells are created once in Start and
 * stored under the key y * 1000 + x. The placement highlight, the footprint lock test and external
 * cell locking all use that key. Clicking a building selects it and raises the list of what it can
 * produce. The selection is tracked until that view reports its destruction.
 */
using Adic;
using Core.Game.Network;
using Core.Game.Network.Arena;
using Core.Game.Network.Arena.Requests;
using Scripts.Common;
using Scripts.Common.Data;
using Scripts.Common.Helpers;
using Scripts.Scenes.Battle.GUI;
using Scripts.Scenes.Battle.Views;
using Scripts.Scenes.Battle.Views.ViewProcesses;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Scenes.Battle.GameFieldData
{
    public class GameField : MonoBehaviour, IGameField
    {
        #region Inject Dependency
        [Inject]
        private IPlayerData playerData;
        [Inject]
        private IGameData gameData;
        [Inject]
        private IArenaTicksScanner arenaTicksScanner;
        [Inject]
        private IBattleViewFactory battleViewFactory;
        [Inject]
        private IFogOfWarSystem fogOfWarSystem;
        #endregion Inject Dependency

        [SerializeField]
        private Transform leftBottomFieldPos;
        [SerializeField]
        private Transform rightTopFieldPos;
        [SerializeField]
        private Transform cellsRoot;
        [SerializeField]
        private GameObject cellPrefab;

        /// <summary>
        /// The footprint lit by the last ShowCellsForBuilding call and the larger grid area around
        /// it. Both are kept so the next call can switch them off first.
        /// </summary>
        private RectInt curBuildingRect;
        private RectInt curAroundBuildingGridRect;

        public event Action<long[], ActorDto, IEntityView> OnShowCreateList = (_a, _b, _c) => { };
        public event Action<IEntityView> OnDestroySelectedEntity = (a) => { };
        private IEntityView prevSelectedEntity;

        /// <summary>
        /// Keyed by the actor id as a string and filled only for actors whose type yields a view.
        /// </summary>
        private Dictionary<string, IEntityView> actorViews = new Dictionary<string, IEntityView>();
        /// <summary>
        /// The key y * 1000 + x is distinct for every cell as long as x stays within 0..999.
        /// </summary>
        private Dictionary<int, ICell> dictCells = new Dictionary<int, ICell>();

        public bool TestForUnusedFreeGreenCells(RectInt rc)
        {
            // An empty rect fails the test. A rect with only one zero side runs no loop and
            // passes.
            if (rc.size.x == 0 && rc.size.y == 0) return false;
            bool _test = true;
            for (int y = rc.min.y; y < rc.max.y; y++)
            {
                for (int x = rc.min.x; x < rc.max.x; x++)
                {
                    int index = y * 1000 + x;
                    // Footprint cells outside the grid are skipped, so a footprint that is partly
                    // off the field can still pass. The test stops at the first locked cell.
                    if (!dictCells.ContainsKey(index)) continue;
                    _test = _test && dictCells[index].IsUnlocked();
                    if (!_test) return false;
                }
            }

            return _test;
        }

        public bool TestForUnusedFreeGreenCells()
        {
            return TestForUnusedFreeGreenCells(curBuildingRect);
        }

        private void OnArenaTick(long timestamp, ITickData tickData)
        {
            // Stale views are removed first and new ones are added before the update. This way
            // UpdateEntityViews sees exactly the views for this tick's actors.
            IList<string> removeKeys = FindForRemove(tickData.Actors, actorViews);
            RemoveNow(actorViews, removeKeys);
            AddNewEntities(tickData.Actors, actorViews);
            fogOfWarSystem.PostClear();
            UpdateEntityViews(timestamp, tickData.Actors, actorViews);

            playerData.UpdateArenaTickInfos(timestamp, tickData);
        }

        private void OnEntityClick(IEntityView entView, ActorDto actor)
        {
            // Unit clicks are ignored; only buildings open a production list.
            if (actor.type == ActorType.UNIT.ToString())
            {
                return;
            }

            ItemData dataItem = gameData.FindItem((long)actor.typeId);
            if (dataItem == null)
            {
                return;
            }

            long[] receipts = (dataItem.Condition as BuildingCondition).produceReceipts;
            OnShowCreateList(receipts, actor, entView);

            // The old selection is deselected and its destroy handler is moved to the new view. A
            // destroyed selection then clears prevSelectedEntity and raises
            // OnDestroySelectedEntity.
            if (prevSelectedEntity != null)
            {
                prevSelectedEntity.Select(false);
            }
            entView.Select(true);

            if (prevSelectedEntity != null)
            {
                prevSelectedEntity.OnDestroyMe -= _OnDestroySelectedEntity;
            }

            prevSelectedEntity = entView;
            if (prevSelectedEntity != null)
            {
                prevSelectedEntity.OnDestroyMe += _OnDestroySelectedEntity;
            }

            battleViewFactory.PlaySound(BattleSound.Click);
        }

        private void _OnDestroySelectedEntity(IEntityView ent)
        {
            prevSelectedEntity = null;
            OnDestroySelectedEntity(ent);
        }

        private void UpdateEntityViews(long timestamp, ActorDto[] srvActors, IDictionary<string, IEntityView> actorViews)
        {
            foreach (var srvActor in srvActors)
            {
                // AddNewEntities runs for the same actor list first; an actor of a type with no
                // entity data has no view.
                IEntityView entView;
                actorViews.TryGetValue(srvActor.id.ToString(), out entView);
                if (entView == null) continue;
                entView.UpdateView(timestamp, srvActor);
            }
        }

        private void AddNewEntities(ActorDto[] srvActors, Dictionary<string, IEntityView> actorViews)
        {
            foreach (var srvActor in srvActors)
            {
                if (actorViews.ContainsKey(srvActor.id.ToString()))
                {
                    continue;
                }

                var entityView = battleViewFactory.CreateEntityView(srvActor);
                if (entityView == null)
                {
                    continue;
                }
                entityView.OnClick += OnEntityClick;
                entityView.FirstUpdate(playerData, srvActor);
                actorViews[srvActor.id.ToString()] = entityView;
            }
        }

        private IList<string> FindForRemove(ActorDto[] srvActors, Dictionary<string, IEntityView> actorViews)
        {
            List<string> removeKeys = new List<string>();

            // The tick's ids go into a lookup, so each existing view is checked once instead of
            // scanning the actor array.
            var dict = new Dictionary<string, bool>();
            foreach (var srvActor in srvActors)
            {
                dict[srvActor.id.ToString()] = true;
            }

            foreach (var key in actorViews.Keys)
            {
                if (!dict.ContainsKey(key))
                {
                    removeKeys.Add(key);
                }
            }

            return removeKeys;
        }

        private void RemoveNow(IDictionary<string, IEntityView> dict, IList<string> removeList)
        {
            // Deletions use a separate key list because a dictionary cannot change while its keys
            // are being enumerated.
            foreach (var id in removeList)
            {
                // The click handler is unhooked before the GameObject is destroyed, and the entry
                // is removed only after that.
                dict[id].OnClick -= OnEntityClick;
                GameObject gameObj = (dict[id] as MonoBehaviour).gameObject;
                DestroyObject(gameObj);
                dict.Remove(id);
            }
        }

        /// <summary>
        /// Tick handling starts only after Init is called. OnDestroy unsubscribes.
        /// </summary>
        public void Init()
        {
            this.Inject();
            arenaTicksScanner.OnTick += OnArenaTick;
        }

        private void Start()
        {
            this.Inject();
            CommonHelper.SetupArenaArea(leftBottomFieldPos, rightTopFieldPos);

            // All cells must exist before LockCells, SetGridCells or SetLightCells run, because
            // they index dictCells without checking the key.
            CreateCells();
        }

        private void OnDestroy()
        {
            arenaTicksScanner.OnTick -= OnArenaTick;
        }

        private void OnCellClick(string prm)
        {
            BuildingMainView[] buildingViews = GameObject.FindObjectsOfType<BuildingMainView>();
            foreach (var buildView in buildingViews)
            {
                // Selects the first building owned by this player as if it were clicked.
                if (!buildView.My) continue;
                OnEntityClick(buildView, buildView.Entity);
                break;
            }
        }

        public void LockCells(RectInt rect, bool _lock, bool hide = true)
        {
            for (int y = rect.min.y; y < rect.max.y; y++)
            {
                for (int x = rect.min.x; x < rect.max.x; x++)
                {
                    // Cells outside the server grid are skipped. When hide is true, each locked
                    // cell is also hidden.
                    if (y < 0 || y >= Constants.SERVER_GRID_HEIGHT) continue;
                    if (x < 0 || x >= Constants.SERVER_GRID_WIDTH) continue;
                    int index = y * 1000 + x;
                    dictCells[index].Lock(_lock, false);
                    if (hide)
                    {
                        dictCells[index].Hide();
                    }
                }
            }
        }

        public void ShowCellsForBuilding(RectInt rect, bool withAroundCells = false)
        {
            // The previous footprint and grid are switched off before the new ones are stored.
            // That is why a zero rect works as a clear.
            SetLightCells(curBuildingRect, false, true);
            SetGridCells(curAroundBuildingGridRect, false, true);

            curAroundBuildingGridRect = GetAroundGridRect(rect);
            curBuildingRect = rect;
            // The grid is shown before the footprint is lit, and both sides of the rect must be
            // non-zero.
            if (rect.size.x != 0 && rect.size.y != 0)
            {
                SetGridCells(curAroundBuildingGridRect, true, true);
                SetLightCells(curBuildingRect, true, true);
            }
        }

        private RectInt GetAroundGridRect(RectInt baseRC)
        {
            // Grows the rect by GRID_AROUND_RADIUS on every side. A radius of 2 would turn a 2×2
            // rect at (10,10) into a 6×6 rect at (8,8).
            return new RectInt
            {
                x = baseRC.x - Constants.GRID_AROUND_RADIUS,
                y = baseRC.y - Constants.GRID_AROUND_RADIUS,
                width = baseRC.width + 2 * Constants.GRID_AROUND_RADIUS,
                height = baseRC.height + 2 * Constants.GRID_AROUND_RADIUS
            };
        }

        private void SetGridCells(RectInt rect, bool light, bool temporary = false)
        {
            for (int y = rect.min.y; y < rect.max.y; y++)
            {
                for (int x = rect.min.x; x < rect.max.x; x++)
                {
                    if (y < 0 || y >= Constants.SERVER_GRID_HEIGHT) continue;
                    if (x < 0 || x >= Constants.SERVER_GRID_WIDTH) continue;
                    bool _light = light;
                    int _x = x - rect.min.x;
                    int _y = y - rect.min.y;
                    // These checks cut the corners of the grid area. The first and last columns
                    // hide their first and last three rows. The next two columns in from each side
                    // hide their first and last row. The result is a rounded outline.
                    if (_x == 0 && _y < 3) _light = false;
                    if (_x == 0 && y > rect.max.y - 4) _light = false;
                    if (x + 1 == rect.max.x && _y < 3) _light = false;
                    if (x + 1 == rect.max.x && y > rect.max.y - 4) _light = false;
                    if (_x >= 1 && _x <= 2 && _y < 1) _light = false;
                    if (_x >= 1 && _x <= 2 && y > rect.max.y - 2) _light = false;
                    if (x >= rect.max.x - 3 && x <= rect.max.x - 1 && _y < 1) _light = false;
                    if (x >= rect.max.x - 3 && x <= rect.max.x - 1 && y > rect.max.y - 2) _light = false;

                    int index = y * 1000 + x;
                    if (_light)
                    {
                        dictCells[index].Show();
                    }
                    else
                    {
                        dictCells[index].Hide();
                    }
                }
            }
        }

        private void SetLightCells(RectInt rect, bool light, bool temporary = false)
        {
            for (int y = rect.min.y; y < rect.max.y; y++)
            {
                for (int x = rect.min.x; x < rect.max.x; x++)
                {
                    if (y < 0 || y >= Constants.SERVER_GRID_HEIGHT) continue;
                    if (x < 0 || x >= Constants.SERVER_GRID_WIDTH) continue;
                    // A footprint cell is locked unless fog of war fully shows it.
                    // TestForUnusedFreeGreenCells then reads that lock through IsUnlocked.
                    bool lck = fogOfWarSystem.GetCellState(new Vector2Int(x, y)) != FOWCellState.ShowAll;
                    int index = y * 1000 + x;
                    dictCells[index].Lock(lck, temporary);
                    dictCells[index].Light(light);
                }
            }
        }

        private void CreateCells()
        {
            // The prefab is activated so the clones start active, then deactivated again so the
            // template itself stays hidden.
            cellPrefab.SetActive(true);
            for (int y = 0; y < Constants.SERVER_GRID_HEIGHT; y++)
            {
                for (int x = 0; x < Constants.SERVER_GRID_WIDTH; x++)
                {
                    var cellObj = CommonHelper.Instantiate(cellsRoot, cellPrefab);
                    var pos = (Vector3)CommonHelper.PositionCenterCellToWorld(new Vector2Int(x, y));
                    // Cells sit slightly in front of z = 0.
                    pos.z = -0.01f;
                    cellObj.transform.position = pos;
                    ICell cell = cellObj.GetComponent<Cell>();
                    cell.SetPos(x, y);
                    cell.Hide();
                    int index = y * 1000 + x;
                    dictCells[index] = cell;
                }
            }
            cellPrefab.SetActive(false);
        }
    }

    /// <summary>
    /// Serializable subclass that fixes the generic IUnifiedContainer to IGameField.
    /// </summary>
    [Serializable]
    public class IGameFieldContainer : IUnifiedContainer<IGameField>
    {
    }
}
