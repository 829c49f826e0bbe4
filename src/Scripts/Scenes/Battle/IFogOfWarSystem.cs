/*
 * A fog-of-war grid: Initialize sets its width and height, ShowCircle reveals cells, and
 * GetCellState reads each cell.
 */
using UnityEngine;

namespace Scripts.Scenes.Battle {
    public interface IFogOfWarSystem {
        void Initialize(int width, int height);
        void ShowCircle(Vector2Int center, int radius);
        FOWCellState GetCellState(Vector2Int pos);
        void PostClear();
        bool TestByShowAll(RectInt rc);
    }
}
