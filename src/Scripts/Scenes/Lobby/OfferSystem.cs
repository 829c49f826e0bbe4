/*
 * Places the offer hint in the lobby while a stored purchase flag is unset, and removes it once
 * the flag is set. Start skips this when Disabled is true, and UpdateCurrentOffer can be called
 * again after purchases are restored.
 */
using UnityEngine;
using Scripts.Common;
using Scripts.Core.Helpers;
using Scripts.Common.Helpers;

namespace Scripts.Scenes.Lobby
{

    public class OfferSystem : MonoBehaviour
    {
        [SerializeField]
        bool Disabled = false;

        [SerializeField]
        OfferHintPopupBase[] offerHintPopups;

        [SerializeField]
        Transform rootForOffers;

        [SerializeField]
        Transform showAfterThis;

        GameObject currentOfferHintPopup;
    
        void Start () {
            if (this.Disabled)
            {
                return;
            }
            this.UpdateCurrentOffer();
        }
    
        public void UpdateCurrentOffer()
        {
            // PlayerPrefs.GetInt returns 0 for a missing key, so a flag that was never stored
            // counts as not bought.
            int isBuyCircus = PlayerPrefs.GetInt(Constants.BUY_FRACTION_CIRCUS_TOKEN);
            if (isBuyCircus == 0)
            {
                int fractionIdx = 2;
                // Always uses the hint at index 2. The copy takes the prefab's anchored position
                // and is placed just after showAfterThis among its siblings.
                OfferHintPopupBase popup = offerHintPopups[fractionIdx];
                currentOfferHintPopup = CommonHelper.Instantiate(rootForOffers, popup.gameObject, true, true, true);
                currentOfferHintPopup.GetComponent<RectTransform>().anchoredPosition = popup.GetComponent<RectTransform>().anchoredPosition;
                currentOfferHintPopup.transform.SetSiblingIndex(showAfterThis.GetSiblingIndex() + 1);
            }
            else
            {
                if (currentOfferHintPopup != null)
                {
                    DestroyObject(currentOfferHintPopup);
                    currentOfferHintPopup = null;
                }
            }
        }
    }
}
