/*
 * Keeps a grid of FOWCell components over the game field. Start creates it as 18 columns by 32
 * rows, indexed [y, x], with row 0 at the top edge. ShowCircle reveals cells as ShowAll, PostClear
 * demotes every ShowAll cell to ShowOnlyEnemyBuildings, and TestByShowAll checks whether a
 * rectangle is fully revealed. With EnabledNow off, writes do nothing and reads report ShowAll.
 * Cells outside the grid read as Unknown and are ignored on write.
 */
using Adic;
using Scripts.Common.Data;
using Scripts.Common;
using System.Security.Principal;
using UnityEngine;
using Scripts.Common.Helpers;

namespace Scripts.Scenes.Battle
{
    public class FogOfWarSystem : MonoBehaviour,IFogOfWarSystem
    {
        [SerializeField]
        private Transform viewRoot;


        [SerializeField]
        private GameObject fowCellPrefab;


        private FOWCell[,] viewField;

        [SerializeField]
        private bool EnabledNow = true;

        [SerializeField]
        private Transform leftBottomGameFieldPoint;

        [SerializeField]
        private Transform rightTopGameFieldPoint;

        public void PostClear()
        {
            if (!this.EnabledNow)
            {
                return;
            }
            for (int y = 0; y < this.viewField.GetLongLength(0); y++)
            {
                for (int x = 0; x < this.viewField.GetLongLength(1); x++)
                {
                    // Only ShowAll cells change; cells in any other state keep it.
                    if (this.viewField[y, x].State == FOWCellState.ShowAll)
                    {
                        this.ShowCell(x, y, FOWCellState.ShowOnlyEnemyBuildings);
                    }
                }
            }
        }

        public bool TestByShowAll(RectInt rc)
        {
            if (!this.EnabledNow)
            {
                return true;
            }
            // Rect max is exclusive and any cell outside the grid reads Unknown, so a rect
            // reaching past the edge fails, while an empty rect passes.
            for (int y = rc.min.y; y < rc.max.y; y++)
            {
                for (int x = rc.min.x; x < rc.max.x; x++)
                {
                    if (this.GetCellState(new Vector2Int(x, y)) != FOWCellState.ShowAll)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public FOWCellState GetCellState(Vector2Int pos)
        {
            // Bounds are checked before EnabledNow, so off-grid cells read Unknown even when the
            // fog is off.
            if (pos.y < 0 || pos.y >= this.viewField.GetLongLength(0))
            {
                return FOWCellState.Unknown;
            }
            if (pos.x < 0 || pos.x >= this.viewField.GetLongLength(1))
            {
                return FOWCellState.Unknown;
            }
            if (!this.EnabledNow)
            {
                return FOWCellState.ShowAll;
            }
            return this.viewField[pos.y, pos.x].State;
        }

        public void ShowCircle(Vector2Int center, int radius)
        {
            for (int i = center.y - radius, imax = center.y + radius; i < imax; i++)
            {
                // Rows run from center.y - radius to center.y + radius - 1, and each row's
                // half-width is stretched 1.2 times and truncated: radius 3 gives 3 on the centre
                // row, 2 two rows away and 0 on the first row.
                int dx = (int)(1.2f * Mathf.Sqrt(radius * radius - (i - center.y) * (i - center.y)));
                // Columns run from center.x - dx + 1 to center.x + dx, so dx 3 at x 5 covers 3 to
                // 8, and dx 0 covers none.
                for (int j = center.x - dx + 1, jmax = center.x + dx+1; j < jmax; j++)
                {
                    this.ShowCell(j, i, FOWCellState.ShowAll);
                }
            }
        }

        private void ShowCell(int x, int y, FOWCellState value)
        {
            if (!this.EnabledNow)
            {
                return;
            }
            if (y < 0 || y >= this.viewField.GetLongLength(0))
            {
                return;
            }
            if (x < 0 || x >= this.viewField.GetLongLength(1))
            {
                return;
            }
            this.viewField[y, x].Show(value, false);
        }

        public void Initialize(int width,int height)
        {

            // The template is enabled only while cloning, so the copies start active, and then it
            // is hidden again.
            this.fowCellPrefab.SetActive(true);
            this.viewField = new FOWCell[height, width];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Vector3 v = this.CalcCellPos(x, y);
                    GameObject g = CommonHelper.Instantiate(viewRoot, this.fowCellPrefab, true, false, false);
                    g.transform.position = v;
                    this.viewField[y, x] = g.GetComponent<FOWCell>();
                    // Every cell starts as DontShow.
                    this.ShowCell(x, y, FOWCellState.DontShow);
                }
            }
            this.fowCellPrefab.SetActive(false);
            // The whole fog layer is visible only when EnabledNow is on.
            this.viewRoot.gameObject.SetActive(EnabledNow);
        }

        private Vector3 CalcCellPos(int x,int y)
        {
            Vector3 v = Vector3.zero;
            // The fractions run from 0 to 1 across the grid: with 18 columns, x 17 gives k1 = 1
            // and lands on the right edge, while y 0 lands on the top edge.
            float k1 = (float)x / ((float)this.viewField.GetLongLength(1) - 1.0f);
            float k2 = (float)y / ((float)this.viewField.GetLongLength(0) - 1.0f);
            v.x = this.leftBottomGameFieldPoint.position.x + (this.rightTopGameFieldPoint.position.x - this.leftBottomGameFieldPoint.position.x) * k1;
            v.y = this.rightTopGameFieldPoint.position.y - (this.rightTopGameFieldPoint.position.y - this.leftBottomGameFieldPoint.position.y) * k2;
            v.z = this.transform.position.z;
            return v;
        }

        void Start()
        {

            

            this.Initialize(Constants.SERVER_GRID_WIDTH, Constants.SERVER_GRID_HEIGHT);
        }

    }
}
