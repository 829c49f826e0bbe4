// Stand-in for Unity IAP (UnityEngine.Purchasing): there is no store behind it. Initialize lists the
// configured products, every purchase is answered as declined (unpaid) and a restore succeeds with
// nothing restored. Only tests may switch StandInStore.Paid on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum FakeStoreUIMode
    {
        StandardUser
    }

    public enum AppStore
    {
        NotSpecified,
        GooglePlay
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product, string payload);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id)
        {
            this.id = id;
        }

        public string id { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string localizedTitle)
        {
            this.localizedTitle = localizedTitle;
        }

        public string localizedTitle { get; private set; }
    }

    public class Product
    {
        internal Product(string id)
        {
            definition = new ProductDefinition(id);
            // The title is just the product id here, while Unity IAP fills it with the store's
            // localized title.
            metadata = new ProductMetadata(id);
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase
        {
            // Always true here, while in Unity IAP it depends on what the store reports for the
            // product.
            get { return true; }
        }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all)
        {
            this.all = all;
        }

        public Product[] all { get; private set; }

        public Product WithID(string id)
        {
            return Array.Find(all, p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    // Store-specific product ids; the stand-in has no store, so it only keeps them.
    public class IDs : IEnumerable
    {
        private readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, string store)
        {
            ids[store] = id;
        }

        public IEnumerator GetEnumerator()
        {
            return ids.GetEnumerator();
        }
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }

        public FakeStoreUIMode useFakeStoreUIMode { get; set; }

        public AppStore appStore
        {
            // Always NotSpecified here, while Unity IAP reports the store of the platform it runs
            // on.
            get { return AppStore.NotSpecified; }
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        // One product per id: adding an id again (for another store) keeps the first.
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // The product type and store ids are dropped here, so all products behave alike,
            // unlike Unity IAP, which keeps them.
            if (!products.Exists(p => p.definition.id == id))
            {
                products.Add(new Product(id));
            }
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            // The listener is answered before Initialize returns, unlike Unity IAP, where
            // initialization is asynchronous and the callback comes later.
            var store = new StandInStore(listener, builder.products.ToArray());
            listener.OnInitialized(store, store);
        }
    }

    // The store behind the stand-in: controller and extensions in one.
    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        // Only tests set this: when true a purchase is paid and goes to ProcessPurchase with a receipt.
        public static bool Paid;

        private readonly IStoreListener listener;

        internal StandInStore(IStoreListener listener, Product[] products)
        {
            this.listener = listener;
            this.products = new ProductCollection(products);
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(Product product, string payload)
        {
            Debug.Log("StandInStore: purchase of " + product.definition.id + (Paid ? " paid" : " declined"));
            if (!Paid)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.transactionID = Guid.NewGuid().ToString();
            product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + product.transactionID
                + "\",\"Payload\":\"" + payload + "\"}";
            // The result of ProcessPurchase is ignored here, while in Unity IAP a Pending result
            // keeps the transaction open until it is confirmed.
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(object)this;
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("StandInStore: restore, nothing to restore");
            callback(true);
        }

        // No purchase is ever deferred, so the listener is never called.
        public void RegisterPurchaseDeferredListener(Action<Product> callback)
        {
        }
    }
}
