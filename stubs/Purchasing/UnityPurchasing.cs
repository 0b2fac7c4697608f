// Stand-in for Unity IAP's store (UnityEngine.Purchasing): it lists the products it was configured with and
// answers every purchase as failed (PaymentDeclined), unless a test sets UnityPurchasing.TestPurchasesPay.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Here Initialize calls the listener before it returns, while Unity IAP reports initialization
    /// later. A builder with no products fails at once with NoProductsAvailable.
    /// </summary>
    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        PaymentDeclined,
        ExistingPurchasePending,
        DuplicateTransaction
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum FakeStoreUIMode
    {
        StandardUser,
        DeveloperUser
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
        void FetchAdditionalProducts(HashSet<ProductDefinition> additionalProducts, Action successCallback,
            Action<InitializationFailureReason> failCallback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : class;
    }

    public interface IAppleExtensions
    {
    }

    public interface IGooglePlayConfiguration
    {
        void SetPublicKey(string key);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }

        public Product purchasedProduct { get; private set; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public FakeStoreUIMode useFakeStoreUIMode { get; set; }

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder : IGooglePlayConfiguration
    {
        private readonly HashSet<ProductDefinition> m_products = new HashSet<ProductDefinition>();

        public HashSet<ProductDefinition> products
        {
            get { return m_products; }
        }

        /// <summary>
        /// The module argument is ignored in this stub; Unity IAP builds its configuration from it.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public T Configure<T>() where T : class
        {
            return this as T;
        }

        void IGooglePlayConfiguration.SetPublicKey(string key)
        {
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            m_products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static bool TestPurchasesPay;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            Store store = new Store(listener);
            foreach (ProductDefinition definition in builder.products) store.products.Add(definition);
            listener.OnInitialized(store, store);
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener m_listener;
            private int m_transactions;

            public Store(IStoreListener listener)
            {
                m_listener = listener;
                products = new ProductCollection();
            }

            public ProductCollection products { get; private set; }

            public T GetExtension<T>() where T : class
            {
                return this as T;
            }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                if (product == null)
                {
                    m_listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                }
                else if (!TestPurchasesPay)
                {
                    Debug.Log("Store: purchase of " + productId + " not paid");
                    m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
                else
                {
                    product.transactionID = "transaction" + ++m_transactions;
                    product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + product.transactionID + "\"}";
                    Debug.Log("Store: purchase of " + productId + " paid, " + product.transactionID);
                    m_listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
            }

            public void ConfirmPendingPurchase(Product product)
            {
                // Only logs in this stub; Unity IAP finishes the pending transaction with the
                // store here.
                Debug.Log("Store: confirmed " + product.transactionID);
            }

            public void FetchAdditionalProducts(HashSet<ProductDefinition> additionalProducts, Action successCallback,
                Action<InitializationFailureReason> failCallback)
            {
                foreach (ProductDefinition definition in additionalProducts) products.Add(definition);
                // Success is called at once and failCallback never is; Unity IAP asks the store
                // and answers later.
                successCallback();
            }
        }
    }
}
