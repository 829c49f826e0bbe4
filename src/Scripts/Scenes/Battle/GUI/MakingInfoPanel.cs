/*
 * Shows at most one hint object with a backdrop and hides it again after 3 seconds through an
 * Invoke of HideAll. Enum values index infoTexts, so NotEnoughMoney, OtherBuildBefore and
 * QueueMaxLimit map to 0, 1 and 2, while Unknown (-1) matches no index and hides them all.
 */
using UnityEngine;

namespace Scripts.Scenes.Battle.GUI
{
    public class MakingInfoPanel : MonoBehaviour
    {
        public enum InfoText
        {
            Unknown = -1,
            NotEnoughMoney,
            OtherBuildBefore,
            QueueMaxLimit
        }

        [SerializeField]
        GameObject[] infoTexts;

        [SerializeField]
        GameObject back;

        InfoText curInfoText = InfoText.Unknown;

        public void ShowInfo(InfoText infoText)
        {
            // Asking again for the hint already shown does not restart its 3 second timer; hiding
            // always hides.
            if (curInfoText == infoText && infoText != InfoText.Unknown)
            {
                return;
            }

            // Cancelling a pending hide lets a new hint keep its full 3 seconds.
            CancelInvoke("HideAll");
            back.SetActive(infoText != InfoText.Unknown);

            for (int i = 0; i < infoTexts.Length; i++)
            {
                infoTexts[i].SetActive(i == (int)infoText);
            }

            curInfoText = infoText;

            if (infoText != InfoText.Unknown)
            {
                Invoke("HideAll", 3f);
            }
        }

        void HideAll()
        {
            ShowInfo(InfoText.Unknown);
        }

        // Use this for initialization
        void Start()
        {
            ShowInfo(InfoText.Unknown);
        }
    }
}
