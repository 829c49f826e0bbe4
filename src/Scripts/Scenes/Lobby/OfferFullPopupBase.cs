/*
 * Full-screen offer popup that buys one product and reports the outcome. A purchase shows the
 * waiting popup and subscribes a one-shot result handler. The result hides the waiting popup,
 * calls the OnBuyResult hook, and shows either the good or the bad popup. Closing the good popup
 * stores the purchase flag, refreshes the fraction selector, and removes both the hint popup and
 * this popup.
 */
namespace Scripts.Scenes.Lobby
{
    using UnityEngine;
    using UnityEngine.UI;
    using Common;
    using Core.Format;
    using Core.IAPWrapper;
    using Adic;
    using UnityEngine.Purchasing;

    public class OfferFullPopupBase : MonoBehaviour
    {
        [Inject]
        protected IPurchaseSystem purchaseSystem;

        [SerializeField]
        protected GameObject blurMask;

        [SerializeField]
        protected Image progress;
        [SerializeField]
        protected Text timer;

        [SerializeField]
        protected GameObject waitingPopup;
        [SerializeField]
        protected GameObject badBuyPopup;
        [SerializeField]
        protected GameObject goodBuyPopup;

        [SerializeField]
        protected string itemPurchaseId;
        [SerializeField]
        public string BuyItemToken;

        /// <summary>
        /// Called on each tick of the hint popup, so this popup mirrors its countdown circle and
        /// text.
        /// </summary>
        public virtual void Setup(Image imgFrom, Text textFrom)
        {
            this.progress.fillAmount = imgFrom.fillAmount;
            this.timer.text = textFrom.text;
        }

        public void OnPressedPurchase()
        {
            this.waitingPopup.SetActive(true);
            this.purchaseSystem.OnBuyProductHandler += this.OnBuyProductHandler;
            this.purchaseSystem.BuyProduct(this.itemPurchaseId);
        }

        /// <summary>
        /// Unsubscribes first, so a later purchase does not also reach this popup.
        /// </summary>
        private void OnBuyProductHandler(bool success, string error, UnityEngine.Purchasing.Product product)
        {
            this.waitingPopup.SetActive(false);
            this.purchaseSystem.OnBuyProductHandler -= this.OnBuyProductHandler;
            this.OnBuyResult(success);
            this.badBuyPopup.SetActive(!success);
            this.goodBuyPopup.SetActive(success);
        }

        public void OnPressedGoodBuyPopupClose()
        {
            // Marks the item as bought by setting the PlayerPrefs key named by BuyItemToken to 1.
            PlayerPrefs.SetInt(BuyItemToken, 1);
            var frSelControl = FindObjectOfType<FractionSelectorController>();
            if (frSelControl != null)
            {
                frSelControl.UpdateCurSelected();
            }
            var offerHintPopup = FindObjectOfType<OfferHintPopupBase>();
            if (offerHintPopup != null)
            {
                DestroyObject(offerHintPopup.gameObject);
            }
            DestroyObject(this.gameObject);
        }

        /// <summary>
        /// Hook for subclasses. It does nothing here and runs before the result popups are shown.
        /// </summary>
        protected virtual void OnBuyResult(bool success)
        {
        }

        protected virtual void Start()
        {
            this.Inject();
            this.waitingPopup.SetActive(false);
            this.badBuyPopup.SetActive(false);
            this.goodBuyPopup.SetActive(false);
        }

        /// <summary>
        /// Unsubscribes in case the popup is destroyed while a purchase is still pending;
        /// purchaseSystem is null if Start never ran. The blur mask is hidden as well.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (this.purchaseSystem != null)
            {
                this.purchaseSystem.OnBuyProductHandler -= this.OnBuyProductHandler;
            }
            this.blurMask.SetActive(false);
        }
    }
}
