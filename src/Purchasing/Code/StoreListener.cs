/*
 * Turns Unity IAP's IStoreListener callbacks into C# events, so any number of subscribers can
 * follow store initialization and purchases. Each callback raises its event only when someone has
 * subscribed; with no subscribers it does nothing.
 */
using System;
using UnityEngine.Purchasing;

namespace QuameVio.Purchasing
{
    public class StoreListener : IStoreListener
    {
        public event Action InitializationFailed;
        public event Action<IStoreController, IExtensionProvider> InitializationSucceeded;
        public event Action<Product> PurchaseSuccess;
        public event Action<Product, PurchaseFailureReason> PurchaseFailed;

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            if (InitializationSucceeded != null)
            {
                InitializationSucceeded(controller, extensions);
            }
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // The failure is logged as a warning whether or not anyone listens.
            LogIt.Warn(this, "Store initialization failed: " + error);
            if (InitializationFailed != null)
            {
                InitializationFailed();
            }
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            if (PurchaseSuccess != null)
            {
                PurchaseSuccess(e.purchasedProduct);
            }
            // Pending tells Unity IAP the purchase is not finished; it stays open until
            // ConfirmPendingPurchase is called on the store controller, so a subscriber must do
            // that after granting the product.
            return PurchaseProcessingResult.Pending;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            if (PurchaseFailed != null)
            {
                PurchaseFailed(product, reason);
            }
        }
    }
}
