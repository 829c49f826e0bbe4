/*
 * One game field cell that can be positioned, shown or hidden, locked, and lit, and that reports
 * whether it is unlocked.
 */
using UnityEngine;

namespace Scripts.Scenes.Battle.GameFieldData {
    public interface ICell {
        Vector2Int Pos { get; }
        void SetPos(int x, int y);
        void Show();
        void Hide();
        bool Lock(bool flag, bool tmp = false);
        bool IsUnlocked();
        bool Light(bool flag);
    }
}
