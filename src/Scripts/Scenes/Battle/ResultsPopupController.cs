/*
 * Activates only the title whose index equals the result code (BattleState passes 0 draw, 1 win, 2
 * loss); any other code hides all titles.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Scenes.Battle
{
    public class ResultsPopupController : MonoBehaviour
    {
        [SerializeField]
        Text[] resTitle;

        public void Setup(int res)
        {
            for (int i = 0; i < resTitle.Length; i++)
            {
                resTitle[i].gameObject.SetActive(i == res);
            }
        }
    }
}
