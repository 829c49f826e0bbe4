using System;
using UnityEngine.Purchasing;

namespace Scripts.Core.IAPWrapper
{
    /// <summary>
    /// In-app purchases: connecting loads the products; buying and restoring answer through the
    /// events.
    /// </summary>
    public interface IPurchaseSystem
    {
        event Action<bool, string> OnConnectHandler;
        event Action<bool, Product[]> OnLoadProductsHandler;
        event Action<bool, string, Product> OnBuyProductHandler;
        event Action<bool, string> OnRestoreHandler;
        void Connect();
        void BuyProduct(string id, int quantity = 1, bool withVerify = true);
        void RestorePurchases();
    }
}
