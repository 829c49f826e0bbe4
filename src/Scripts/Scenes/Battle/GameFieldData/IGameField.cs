/*
 * The game field: Init sets it up, LockCells and ShowCellsForBuilding act on rectangles of cells,
 * and the two tests check for unused free green cells in the whole field or in one rectangle. Its
 * events pass out create lists and destroyed selections.
 */
using Core.Game.Network.Arena;
using Scripts.Scenes.Battle.Views;
using System;
using UnityEngine;

namespace Scripts.Scenes.Battle.GameFieldData {
    public interface IGameField {
        event Action<long[], ActorDto, IEntityView> OnShowCreateList;
        event Action<IEntityView> OnDestroySelectedEntity;

        void Init();
        void LockCells(RectInt rect, bool _lock, bool hide = true);
        void ShowCellsForBuilding(
            RectInt rect,
            bool withAroundCells = false);

        bool TestForUnusedFreeGreenCells();
        bool TestForUnusedFreeGreenCells(RectInt rc);
    }
}
