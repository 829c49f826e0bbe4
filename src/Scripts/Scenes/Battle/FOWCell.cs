/*
 * Holds one fog cell's visibility state, which FogOfWarSystem reads and sets through Show; setting
 * the state it already has returns at once.
 */
using UnityEngine;

namespace Scripts.Scenes.Battle
{
    public class FOWCell : MonoBehaviour
    {

        [SerializeField]
        public FOWCellState State;

        public void Show(FOWCellState state, bool now = false )
        {
            if (this.State == state)
            {
                return;
            }

            this.State = state;
        }

    }
}
