/*
 * Restores bought items and marks purchased products as unlocked in PlayerPrefs. Start injects the
 * purchase system, hides the restore button if an earlier user-started restore succeeded, and
 * subscribes to restore and purchase results. RestorePurchasesNow shows the waiting icon and
 * starts a restore. The restore result hides the icon, records success and notifies an optional
 * receiver, while each successful purchase sets the PlayerPrefs key paired with its product id to
 * 1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Scripts.Core.IAPWrapper;

namespace Scripts.Common
{
    public class RestorePurchaseSystem : MonoBehaviour
    {
        private const string USER_RESTORE_PURCHASE_FLAG_TOKEN = "RestorePurchasesFlag";
        [Adic.Inject]
        private IPurchaseSystem purchaseSystem;
        [SerializeField]
        private PurchaseItem[] purchaseItems;
        [SerializeField]
        private GameObject restorePurchaseButton;
        [SerializeField]
        private GameObject waitingIcon;
        [SerializeField]
        private GameObject afterReactionObject;
        [SerializeField]
        private string afterReactionFuncName;
        

        /// <summary>
        /// Set only by RestorePurchasesNow, so a restore started any other way never sets the
        /// stored flag.
        /// </summary>
        private bool userTryRestore;
        private bool purchaseRestored;

        void Start()
        {
            this.Inject();
            UpdateRestoreState();
            purchaseSystem.OnRestoreHandler += PurchaseSystem_OnRestoreHandler;
            purchaseSystem.OnBuyProductHandler += PurchaseSystem_OnBuyProductHandler;
        }

        public void RestorePurchasesNow()
        {
            if (waitingIcon != null)
            {
                waitingIcon.SetActive(true);
            }
            userTryRestore = true;
            purchaseSystem.RestorePurchases();
        }
        
        private void UpdateRestoreState()
        {
            // GetInt returns 0 when the key is absent, so the button stays visible until a
            // user-started restore has succeeded once on this device.
            var value = PlayerPrefs.GetInt(USER_RESTORE_PURCHASE_FLAG_TOKEN);
            purchaseRestored = (value == 0 ? false : true);
            if (purchaseRestored && restorePurchaseButton  != null)
            {
                restorePurchaseButton.SetActive(false);
            }
        }

        private void PurchaseSystem_OnBuyProductHandler(bool success, string err, Product p)
        {
            if (success)
            {
                foreach( var item in purchaseItems)
                {
                    // Only the first item with a matching product id is unlocked; failed purchases
                    // and unknown products change nothing.
                    if (p != null && p.definition.id == item.ProductId)
                    {
                        PlayerPrefs.SetInt(item.UnblockedItemId, 1);
                        Debug.Log("Buy purchase: " + p.definition.id);
                        break;
                    }
                }
            }
            Debug.Log("PurchaseSystem_OnBuyProductHandler - " + success);
        }

        private void PurchaseSystem_OnRestoreHandler(bool success, string err)
        {
            Debug.Log("PurchaseSystem_OnRestoreHandler - " + success + (success ? string.Empty : ", " + err ));
            if (waitingIcon != null)
            {
                waitingIcon.SetActive(false);
            }

            if (userTryRestore && success)
            {
                PlayerPrefs.SetInt(USER_RESTORE_PURCHASE_FLAG_TOKEN, 1);
                UpdateRestoreState();
            }

            // The reaction message is sent after every restore result, success or failure. A
            // receiver without the method is not an error.
            if (afterReactionObject != null && afterReactionFuncName != string.Empty)
            {
                afterReactionObject.SendMessage(afterReactionFuncName, SendMessageOptions.DontRequireReceiver);
            }
        }


        private void OnDestroy()
        {
            // Unsubscribing stops the purchase system from calling into this component after it is
            // destroyed.
            purchaseSystem.OnRestoreHandler -= PurchaseSystem_OnRestoreHandler;
            purchaseSystem.OnBuyProductHandler -= PurchaseSystem_OnBuyProductHandler;
        }

        /// <summary>
        /// Pairs a store product id with the PlayerPrefs key that is set to 1 when that product is
        /// bought.
        /// </summary>
        [System.Serializable]
        public class PurchaseItem
        {
            public string ProductId;
            public string UnblockedItemId;
        }
    }
}
