/*
 * Puts Unity IAP behind IPurchaseSystem events. Connect registers the products and starts
 * UnityPurchasing, whose IStoreListener callbacks raise the matching events. After a successful
 * initialization the controller, the Apple extensions and the purchasable product list are cached,
 * and the connected flag makes later Connect calls replay the cached result. BuyProduct lets only
 * one purchase run at a time; the flag is cleared when the store reports success or failure. On
 * Google Play, macOS and iOS, receipts are validated locally before success is reported.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace Scripts.Core.IAPWrapper
{
    /// <summary>
    /// Inspector entry pairing a product id with its type; Connect registers the same Id for both
    /// the Apple and Google stores.
    /// </summary>
    [Serializable]
    public class ProductDesc
    {
        public string Id;
        public ProductType Type;
    }
    
    
    public class PurchaseSystem : MonoBehaviour, IPurchaseSystem, IStoreListener
    {
        /// <summary>
        /// Each event starts with a no-op handler, so it can be raised without subscribers.
        /// </summary>
        public event Action<bool, string> OnConnectHandler = (a, b) => { };
        public event Action<bool, Product[]> OnLoadProductsHandler = (a, b) => { };
        public event Action<bool, string, Product> OnBuyProductHandler = (a, b, c) => { };
        public event Action<bool, string> OnRestoreHandler = (a, b) => { };

        private IStoreController m_Controller;
        private IAppleExtensions m_AppleExtensions;
        private int m_SelectedItemIndex = -1; // -1 == no product
        private bool m_IsGooglePlayStoreSelected;
        private string m_LastTransationID;
        private string m_LastReceipt;
        /// <summary>
        /// Only products that were available to purchase at initialization; Connect replays this
        /// list when already connected.
        /// </summary>
        private List<Product> actualItems = new List<Product>();
        private bool m_IsLoggedIn;
        private bool m_PurchaseInProgress;
        private CrossPlatformValidator validator;
        [SerializeField] private ProductDesc[] productIds;
        /// <summary>
        /// Set true only in OnInitialized and false only in Disconnect.
        /// </summary>
        private bool connected = false;

        private void OnTransactionsRestored(bool success)
        {
            Debug.Log("Transactions restored.");
            OnRestoreHandler(success, "");
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            m_Controller = controller;
            // Fetched here because RestorePurchases and the deferred-purchase log depend on it.
            m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
            m_AppleExtensions.RegisterPurchaseDeferredListener(this.OnDeferred);
            
            actualItems = new List<Product>();
            foreach(var product in controller.products.all)
            {
                if (product.availableToPurchase)
                {
                    actualItems.Add(product);
                    Debug.Log(string.Join(" - ",
                        new[]
                        {
                            product.metadata.localizedTitle,
                        }));
                }
            }

            // The flag is set before the events fire, so a subscriber that calls Connect again
            // gets the cached replay.
            connected = true;
            OnConnectHandler(true, "");
            OnLoadProductsHandler(true, actualItems.ToArray());
        }

        /// <summary>
        /// Stores the transaction id and receipt and clears the in-progress flag before validation,
        /// so a receipt that fails validation still allows a new purchase.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);
            Debug.Log("Receipt: " + e.purchasedProduct.receipt);

            m_LastTransationID = e.purchasedProduct.transactionID;
            m_LastReceipt = e.purchasedProduct.receipt;
            m_PurchaseInProgress = false;

            // m_IsGooglePlayStoreSelected is decided in Connect from the platform and the module's
            // app store.
            if (m_IsGooglePlayStoreSelected ||
                Application.platform == RuntimePlatform.OSXPlayer ||
                Application.platform == RuntimePlatform.IPhonePlayer)
            {
                try
                {
                    // Validate throws IAPSecurityException for a receipt it rejects; the result
                    // lists one entry per purchase in the receipt.
                    IPurchaseReceipt[] result = validator.Validate(e.purchasedProduct.receipt);

                    Debug.Log("Receipt is valid. Contents:");
                    foreach (IPurchaseReceipt productReceipt in result)
                    {
                        Debug.Log(productReceipt.productID);
                        Debug.Log(productReceipt.purchaseDate);
                        Debug.Log(productReceipt.transactionID);

                        GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
                        if (null != google)
                        {
                            Debug.Log(google.purchaseState);
                            Debug.Log(google.purchaseToken);
                        }

                        AppleInAppPurchaseReceipt apple = productReceipt as AppleInAppPurchaseReceipt;
                        if (null != apple)
                        {
                            Debug.Log(apple.originalTransactionIdentifier);
                            Debug.Log(apple.subscriptionExpirationDate);
                            Debug.Log(apple.cancellationDate);
                            Debug.Log(apple.quantity);
                        }
                    }
                }
                catch (IAPSecurityException)
                {
                    Debug.Log("Invalid receipt, not unlocking content");
                    // Returning Complete ends the transaction with the store, and no
                    // OnBuyProductHandler event is raised for it.
                    return PurchaseProcessingResult.Complete;
                }
            }

            // On platforms outside the check above, success is reported without any receipt
            // validation.
            OnBuyProductHandler(true, "", e.purchasedProduct);

            return PurchaseProcessingResult.Complete;
        }

        // Failure handling for a purchase, if needed:
        public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
        {
            Debug.Log("Purchase failed: " + item.definition.id);
            Debug.Log(r);

            // Clearing the flag lets BuyProduct start another purchase; the failure reason's name
            // is passed on as the message.
            m_PurchaseInProgress = false;
            OnBuyProductHandler(false, r.ToString(), item);
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("Billing failed to initialize!");

            switch (error)
            {
                case InitializationFailureReason.AppNotKnown:
                    Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                    break;
                case InitializationFailureReason.PurchasingUnavailable:
                    Debug.Log("Billing disabled!");
                    break;
                case InitializationFailureReason.NoProductsAvailable:
                    Debug.Log("No products available for purchase!");
                    break;
            }

            // connected stays false here, so the next Connect tries to initialize again.
            OnConnectHandler(false, error.ToString());
        }

        private void OnDeferred(Product item)
        {
            Debug.Log("Purchase deferred: " + item.definition.id);
        }

        public void Connect()
        {
            // Already initialized: both events are raised at once from the cached list instead of
            // starting the store again.
            if (connected)
            {
                OnConnectHandler(true, "");
                OnLoadProductsHandler(true, actualItems.ToArray());
                return;
            }
            
            {
                // Begin to configure our connection to Purchasing
                StandardPurchasingModule standardPurchasingModule = StandardPurchasingModule.Instance();
                standardPurchasingModule.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;

                m_IsGooglePlayStoreSelected =
                    Application.platform == RuntimePlatform.Android && standardPurchasingModule.appStore == AppStore.GooglePlay;

                var builder =
                    ConfigurationBuilder.Instance(standardPurchasingModule);

                //add products to the builder
                for (int i = 0; i < productIds.Length; i++)
                {
                    // Each product is registered under its own Id for both Apple App Store and
                    // Google Play, one AddProduct call per store.
                    builder.AddProduct(productIds[i].Id, productIds[i].Type, new IDs{{productIds[i].Id, AppleAppStore.Name}});
                    builder.AddProduct(productIds[i].Id, productIds[i].Type, new IDs{{productIds[i].Id, GooglePlay.Name}});
                }
                
                // The validator is built before Initialize, so it exists by the time any purchase
                // callback arrives.
                validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(),
                    Application.identifier);
                
                // Initialization runs asynchronously; the result comes back through OnInitialized
                // or OnInitializeFailed.
                UnityPurchasing.Initialize(this, builder);
            }
        }

        /// <summary>
        /// Only clears the flag; the next Connect goes through the full initialization again.
        /// </summary>
        public void Disconnect()
        {
            connected = false;
        }

        public Product[] Products
        {
            get
            {
                // Returns every product the controller knows, including ones not available to
                // purchase, and depends on OnInitialized having set m_Controller.
                return m_Controller.products.all;
            }
        }

        public void BuyProduct(string id, int quantity, bool withVerify)
        {
            // While a purchase is running, the call returns without raising any event.
            if (m_PurchaseInProgress)
            {
                return;
            }

            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_Controller.products.WithID(id);

            if (product == null)
            {
                // An unknown id is reported as a failure, with a null product passed to
                // subscribers.
                OnBuyProductHandler(false, "Cannot find product with id-" + id, product);
                return;
            }

            // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
            // asynchronously.
            m_PurchaseInProgress = true;
            m_Controller.InitiatePurchase(product, "aDemoDeveloperPayload");
        }

        // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
        // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.

        public void RestorePurchases()
        {
                // Restores through the Apple extensions; the result reaches OnRestoreHandler by
                // way of OnTransactionsRestored, with an empty message.
                m_AppleExtensions.RestoreTransactions(OnTransactionsRestored);
        }
    }
}
