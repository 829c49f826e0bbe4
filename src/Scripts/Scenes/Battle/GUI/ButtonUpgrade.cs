/*
 * When the button starts, its disabled image is shown and its enabled image is hidden.
 */
using UnityEngine;

namespace Scripts.Scenes.Battle.GUI
{
    public class ButtonUpgrade : MonoBehaviour
    {
        [SerializeField]
        private GameObject enableImg;
        [SerializeField]
        private GameObject disableImg;

        private void Start()
        {
            enableImg.gameObject.SetActive(false);
            disableImg.gameObject.SetActive(true);
        }
    }
}
