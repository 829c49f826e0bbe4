/*
 * A placement grid cell with three flags: a permanent lock, a temporary lock and a lighted state.
 * Lock and Light set a flag, redraw through Show and always return true. Show always displays the
 * grid base. A lighted cell shows green when neither lock is set and red when either is set.
 * Turning lighting off does not clear green or red; only Hide clears them.
 */
using Adic;
using Scripts.Common.Data;
using Scripts.Common;
using System.Security.Principal;
using UnityEngine;

namespace Scripts.Scenes.Battle.GameFieldData
{
    public class Cell : MonoBehaviour, ICell
    {
        [SerializeField]
        private GameObject gridBase;

        [SerializeField]
        private GameObject green;

        [SerializeField]
        private GameObject red;

        [SerializeField]
        private Vector2Int pos;

        [SerializeField]
        private bool meLocked;


        [SerializeField]
        private bool meLighted;

        [SerializeField]
        private bool meLockedTmp;

        public Vector2Int Pos
        {
            get
            {
                return this.pos;
            }
        }

        public bool IsUnlocked()
        {
            return !this.meLocked && !this.meLockedTmp;
        }


        public void Show()
        {
            this.gridBase.SetActive(true);

            // Both lock flags count, so a temporary lock turns a lighted cell red just as a
            // permanent one does.
            if (this.meLighted && !this.meLocked && !this.meLockedTmp)
            {
                this.red.SetActive(false);
                this.green.SetActive(true);
            }
            else if (this.meLighted && (this.meLocked || this.meLockedTmp))
            {
                this.red.SetActive(true);
                this.green.SetActive(false);
            }
        }


        public void Hide()
        {
            this.gridBase.SetActive(false);
            this.green.SetActive(false);
            this.red.SetActive(false);

        }

        public bool Lock(bool flag, bool tmp = false)
        {
            // The temporary lock has its own flag, so clearing it never touches the permanent
            // lock.
            if (tmp)
            {
                this.meLockedTmp = flag;
            }
            else
            {
                this.meLocked = flag;
            }
            this.Show();
            return true;
        }

        public bool Light(bool flag)
        {
            this.meLighted = flag;
            this.Show();
            return true;
        }

        public void SetPos(int x, int y)
        {
            this.pos = new Vector2Int(x, y);
        }
    }
}
