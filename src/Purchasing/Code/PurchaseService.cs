/*
 * Wraps Unity IAP in a single shared instance. InitService configures the standard purchasing
 * module, sets the Google Play public key, registers every id as a consumable and starts
 * UnityPurchasing.Initialize, with StoreListener events routed to private handlers.
 * PurchaseProduct keeps one result callback at a time. Store successes are recorded as
 * unfulfilled, pass one at a time through the optional IReceiptValidator, and are then dispatched
 * with an action that confirms the pending purchase and drops the record. Results that arrive with
 * no callback stay in UnfulfilledConsumables, where FulfillUnfulfilled or a repeat purchase of the
 * same sku can clear them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;

namespace QuameVio.Purchasing
{
    public class PurchaseService : IPurchaseService
    {
        /// <summary>
        /// Set only by HandleInitializationSuccess; null means not initialized, which InitService,
        /// AddSKUs, PurchaseEnabled and GetProductData all check.
        /// </summary>
        private IStoreController StoreController = null;
        private IExtensionProvider ExtensionProvider = null;
        /// <summary>
        /// One-shot: DispatchInitializationCallback clears it before invoking it.
        /// </summary>
        private Action<bool> InitializationCallback = null;
        /// <summary>
        /// Non-null while a purchase awaits its result, and it makes PurchaseProduct reject new
        /// calls. DispatchPurchaseCallback clears it after each normal dispatch, and
        /// FulfillUnfulfilled clears it too.
        /// </summary>
        private Action<string, Product, bool, Action> PurchaseCallback = null;

        private IGooglePlayConfiguration GooglePlayConfiguration = null;
        private ConfigurationBuilder ConfigurationBuilder = null;

        private IPurchasingModule PurchasingModule = null;

        private CrossPlatformValidator Validator = null;

        private readonly StoreListener StoreListener = new StoreListener();

        /// <summary>
        /// The product currently with the validator; others wait in ValidationQueue in arrival
        /// order. The queue is null until InitService creates it.
        /// </summary>
        private Product ValidatingProduct = null;
        private Queue<Product> ValidationQueue = null;

        private IReceiptValidator ReceiptValidator = null;

        /// <summary>
        /// Maps each unconfirmed product to an action that confirms it with the store. Entries come
        /// from purchase successes, blocking failures and results dispatched with no listener; they
        /// leave through the fulfillment action or FulfillUnfulfilled.
        /// </summary>
        private readonly Dictionary<Product, Action> UnfulfilledConsumables = new Dictionary<Product, Action>();
        /// <summary>
        /// Stays -1 until InitService runs and then holds Time.time at the start of initialization;
        /// GetProductData uses it only for its log message.
        /// </summary>
        private float InitializationTimeStart = -1;

        private PurchaseService() { }

        /// <summary>
        /// The private constructor plus this static readonly field make the single instance exist
        /// at type initialization.
        /// </summary>
        private static readonly IPurchaseService m_Instance = new PurchaseService();
        public static IPurchaseService Instance { get { return m_Instance; } }

        #region IPurchaseService API
        /// <summary>
        /// Can be called again while initialization is pending; it reuses the module and builder
        /// and starts a new Initialize.
        /// </summary>
        public void InitService
        (string[] productIds, string androidPublicKey, IReceiptValidator validator, bool enableDebugLogging,
            Action<bool> initResultCallback)
        {
            if (initResultCallback == null) { LogIt.Error(this, "null initResultCallback"); }

            // Once a controller exists, a repeat call reports false at once and leaves the current
            // state alone.
            if (StoreController != null)
            {
                LogIt.Error(this, "Double Initialization");

                if (initResultCallback != null) { initResultCallback.Invoke(false); }
                return;
            }

            // If an earlier call is still waiting, its callback is kept and the new one is never
            // invoked.
            if (InitializationCallback != null)
            {
                LogIt.Error(this, "Double InitializationCallbacks not supported");
            }
            else if (initResultCallback != null)
            {
                InitializationCallback = initResultCallback;
            }

            ReceiptValidator = validator;
            if (ReceiptValidator == null) { LogIt.Warn(this, "Null ReceiptValidator. Payments won't be verified!"); }

            ValidationQueue = new Queue<Product>();

            // Each handler is removed before it is added, so repeated InitService calls leave each
            // one subscribed exactly once.
            BindToStoreListener();

            if (PurchasingModule == null)
            {
                PurchasingModule = StandardPurchasingModule.Instance();
            }

            SetDebugUiMode(PurchasingModule, enableDebugLogging);

            // The builder is created once and reused, so the duplicate check in AddProductIds also
            // skips ids added by an earlier call.
            if (ConfigurationBuilder == null)
            {
                ConfigurationBuilder =
                    UnityEngine.Purchasing.ConfigurationBuilder.Instance
                    (PurchasingModule);
            }

            GooglePlayConfiguration = ConfigurationBuilder.Configure<IGooglePlayConfiguration>();
            if (GooglePlayConfiguration == null)
            {
                LogIt.Error(this, "Received null GooglePlayConfiguration");
            }
            else
            {
                GooglePlayConfiguration.SetPublicKey(androidPublicKey);
            }
            AddProductIds(ConfigurationBuilder, productIds);

            // Recorded before Initialize starts, so GetProductData can report how long
            // initialization has been running.
            InitializationTimeStart = Time.time;
            UnityPurchasing.Initialize(StoreListener, ConfigurationBuilder);
        }

        /// <summary>
        /// Every sku becomes a consumable definition. Invalid skus are logged before the
        /// initialization check, and the outcome is only logged through the two fetch handlers.
        /// </summary>
        public void AddSKUs(List<string> skus)
        {
            if (skus == null || skus.Count <= 0)
            {
                LogIt.Error(this, "No skus to add.");
                return;
            }

            HashSet<ProductDefinition> productDefinitions = new HashSet<ProductDefinition>();
            for (int i = 0; i < skus.Count; i++)
            {
                string sku = skus[i];
                if (string.IsNullOrEmpty(sku))
                {
                    LogIt.Error(this, "AddSkus encountered a null or empty sku.");
                    continue;
                }

                ProductDefinition pd = new ProductDefinition(sku, ProductType.Consumable);

                productDefinitions.Add(pd);
            }

            if (StoreController == null)
            {
                LogIt.Error(this, "Cannot add skus before initialization has completed.");
                return;
            }

            // Runs asynchronously; neither handler reports back to the caller.
            StoreController.FetchAdditionalProducts(productDefinitions,
                                            OnProductsFetchedSuccess,
                                            OnProductsFetchedFailed);
        }

        void OnProductsFetchedFailed(InitializationFailureReason errorReason)
        {
            LogIt.Error(this, "Unable to fetch new skus. Received " + errorReason);
        }

        void OnProductsFetchedSuccess()
        {
            LogIt.Log(this, "Successfully ran AddSKUs");
        }
        #endregion
        #region Binding StoreListener
        ///<summary>
        ///Bind all of the callbacks of our IStoreListener
        ///</summary>
        private void BindToStoreListener()
        {
            // Removing before adding keeps a single subscription per handler no matter how often
            // this runs.
            StoreListener.InitializationFailed -= HandleInitializationFailed;
            StoreListener.InitializationFailed += HandleInitializationFailed;

            StoreListener.InitializationSucceeded -= HandleInitializationSuccess;
            StoreListener.InitializationSucceeded += HandleInitializationSuccess;

            StoreListener.PurchaseSuccess -= HandlePurchaseSuccess;
            StoreListener.PurchaseSuccess += HandlePurchaseSuccess;

            StoreListener.PurchaseFailed -= HandlePurchaseFailure;
            StoreListener.PurchaseFailed += HandlePurchaseFailure;
        }

        /// <summary>
        /// A missing product is still dispatched, with a null sku, so the waiting callback gets its
        /// false result.
        /// </summary>
        private void HandlePurchaseFailure(Product failed, PurchaseFailureReason reason)
        {
            if (failed == null || failed.definition == null || string.IsNullOrEmpty(failed.definition.id))
            {
                LogIt.Error(this, "HandlePurchaseFailure is missing product data");
                DispatchPurchaseCallback(null, failed, false, null);
                return;
            }

            bool consumableBlocking = false;
            // ExistingPurchasePending and DuplicateTransaction are handled as a purchase the store
            // still holds for this product. It is recorded as unfulfilled with a confirming
            // action, so FulfillUnfulfilled or a repeat purchase of the sku can settle it.
            consumableBlocking =
                (reason == PurchaseFailureReason.ExistingPurchasePending ||
                reason == PurchaseFailureReason.DuplicateTransaction);

            if (consumableBlocking)
            {
                if (UnfulfilledConsumables.ContainsKey(failed))
                {
                    LogIt.Error(this, "How come we didn't already fulfill product?");
                }

                // The receipt and transaction id are only checked for logging; the entry below is
                // added either way.
                bool hasReceipt = failed.hasReceipt;
                string receipt = failed.receipt;
                string transactionId = failed.transactionID;
                if (string.IsNullOrEmpty(transactionId))
                {
                    LogIt.Error(this, "PurchaseFailure did not give us a blocking transactionId");
                }

                if (!hasReceipt || string.IsNullOrEmpty(receipt))
                {
                    LogIt.Error(this, "PurchaseFailure did not give a receipt. Is this expected behaviour?");
                }

                UnfulfilledConsumables[failed] = CreateFulfillmentAction(failed);
            }

            // The caller always gets false with no fulfillment action here, even for the two
            // blocking reasons.
            DispatchPurchaseCallback(failed.definition.id, failed,
                false, null);
        }

        private void HandlePurchaseSuccess(Product p)
        {
            if (p == null)
            {
                LogIt.Error(this, "HandlePurchaseSuccess received a null p");
            }
            else
            {
                // Recorded before validation, so the product is already listed by
                // GetUnfulfilledProducts if its result never reaches a listener.
                UnfulfilledConsumables[p] = CreateFulfillmentAction(p);
            }
            ValidatePurchase(p);
        }

        /// <summary>
        /// The closure captures the product and reads StoreController only when invoked. It removes
        /// the record first, then confirms the pending purchase with the store.
        /// </summary>
        private Action CreateFulfillmentAction(Product p)
        {
            Action fulfillingAction = () =>
            {
                RemoveFromUnfulfilled(p);
                StoreController.ConfirmPendingPurchase(p);
            };

            return fulfillingAction;
        }
        #endregion
        #region Validation
        /// <summary>
        /// Validates one product at a time. Example: successes for A then B arrive; A goes to the
        /// validator and B is queued. When A completes, A is dispatched and B is dequeued and
        /// validated next.
        /// </summary>
        private void ValidatePurchase(Product p)
        {
            if (p == null || p.definition == null || string.IsNullOrEmpty(p.definition.id))
            {
                LogIt.Error(this, "Missing product information for validation");
            }
            else
            {
                LogIt.Log(this, "Starting to validate " + p.definition.id);
            }

            if (ValidatingProduct == null)
            {
                ValidatingProduct = p;

                if (ReceiptValidator == null)
                {
                    LogIt.Warn(this, "null ReceiptValidator. Skipping validation!");
                    // With no validator, completion runs synchronously and counts as success.
                    HandleVerificationCompleted(true, ValidatingProduct);
                }
                else
                {
                    ReceiptValidator.Validate(ValidatingProduct, HandleVerificationCompleted);
                }
            }
            else
            {
                ValidationQueue.Enqueue(p);
            }
        }

        /// <summary>
        /// Dispatches even when validation fails, still passing a fulfillment action, so the caller
        /// can confirm the purchase either way.
        /// </summary>
        private void HandleVerificationCompleted(bool success, Product verifiedProduct)
        {
            if (!success) { LogIt.Error(this, "Failed Validation"); }

            string sku = null;
            if (verifiedProduct == null || verifiedProduct.definition == null ||
                string.IsNullOrEmpty(verifiedProduct.definition.id))
            {
                LogIt.Error(this, "missing product data from verification");
            }
            else
            {
                sku = verifiedProduct.definition.id;
            }

            Action fulfilledCallback = CreateFulfillmentAction(verifiedProduct);

            DispatchPurchaseCallback(sku, verifiedProduct, success, fulfilledCallback);

            // Cleared before dequeuing, so the recursive ValidatePurchase call takes the idle
            // branch and starts the next product. That product's dispatch happens after
            // PurchaseCallback was cleared, so it is stored as unfulfilled.
            ValidatingProduct = null;

            if (ValidationQueue.Count > 0)
            {
                Product next = ValidationQueue.Dequeue();
                ValidatePurchase(next);
            }
        }

        private void RemoveFromUnfulfilled(Product verifiedProduct)
        {
            if (UnfulfilledConsumables.ContainsKey(verifiedProduct))
            {
                UnfulfilledConsumables.Remove(verifiedProduct);
            }
        }

        public List<Product> GetUnfulfilledProducts()
        {
            // Returns a copy of the keys, so callers can iterate while FulfillUnfulfilled removes
            // entries.
            return new List<Product>(UnfulfilledConsumables.Keys);
        }

        /// <summary>
        /// Removes the entry before running its action, so the action's own removal finds nothing.
        /// All exceptions, including from the store confirmation, are caught and logged.
        /// </summary>
        public void FulfillUnfulfilled(Product p)
        {
            try
            {
                if (p == null)
                {
                    LogIt.Error(this, "null p");
                    return;
                }

                Action fulfillingAction = null;
                if (UnfulfilledConsumables.TryGetValue(p, out fulfillingAction))
                {
                    UnfulfilledConsumables.Remove(p);
                    if (fulfillingAction == null)
                    {
                        LogIt.Error(this, "null fulfillingAction");
                    }
                    else
                    {
                        fulfillingAction.Invoke();
                    }

                    // Any purchase callback still registered is discarded without being invoked,
                    // which unblocks PurchaseProduct.
                    if (PurchaseCallback != null)
                    {
                        LogIt.Error(this, "PurchaseCallback is being cleared out of sequence");
                        PurchaseCallback = null;
                    }
                }
                else
                {
                    string sku =
                        (p == null || p.definition == null) ? "null" : p.definition.id;
                    LogIt.Error(this, "Can't find unfulfilled product for sku " + sku);
                }
            }
            catch (Exception eks)
            {
                LogIt.Error(this, "FulfillUnfulfilled received " + eks + ": " + eks.Message);
            }
        }
        #endregion
        #region Responses
        /// <summary>
        /// With no listener, the product is stored as unfulfilled with the action passed in. With a
        /// listener, an empty sku falls back to the product id, gaps are logged only, and the
        /// callback runs. PurchaseCallback is then cleared, so each registration receives at most
        /// one result.
        /// </summary>
        private void DispatchPurchaseCallback(string sku, Product p, bool success, Action fulfilledCallback)
        {
            try
            {
                if (PurchaseCallback == null)
                {
                    if (p == null)
                    {
                        LogIt.Error(this, "missing product definition from what looks like an unfulfilled consumable"); 
                    }
                    else
                    {
                        if (p.definition == null || string.IsNullOrEmpty(p.definition.id))
                        {
                            LogIt.Error(this, "Missing product definition for unfulfilled consumable");
                        }
                        else
                        {
                            LogIt.Error(this, "Purchase was a success but no one is listening for results. " +
                            "This is likely an unfulfilled consumable. Sku: " + p.definition.id);
                        }
                        UnfulfilledConsumables[p] = fulfilledCallback;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(sku))
                    {
                        LogIt.Error(this, "null or empty sku");
                        if(p != null && p.definition != null) { sku = p.definition.id; }
                    }

                    if (p == null || p.definition == null || string.IsNullOrEmpty(p.definition.id))
                    {
                        LogIt.Error(this, "missing product definition");
                    }

                    if (success && fulfilledCallback == null)
                    {
                        LogIt.Error(this, "null fulfilledCallback even though consumable purchase was successful.");
                    }

                    PurchaseCallback(sku, p, success, fulfilledCallback);
                }

                PurchaseCallback = null;
            }
            catch (Exception eks)
            {
                LogIt.Error(this, "DispatchPurchaseCallback received " + eks + ": " + eks.Message);
            }
        }

        /// <summary>
        /// The controller is stored before the callback runs, so PurchaseEnabled and product
        /// queries work inside it.
        /// </summary>
        private void HandleInitializationSuccess(IStoreController storeController, IExtensionProvider extensionProvider)
        {
            try
            {
                StoreController = storeController;
                ExtensionProvider = extensionProvider;
                ExtensionProvider.GetExtension<UnityEngine.Purchasing.IAppleExtensions>();
                if (StoreController == null)
                {
                    LogIt.Error(this, "Received null storeController");
                    DispatchInitializationCallback(false);
                }
                else
                {
                    DispatchInitializationCallback(true);
                }


            }
            catch (Exception eks)
            {
                LogIt.Error(this, "HandleInitializationSuccess got " + eks + ": " + eks.Message);
            }
        }

        /// <summary>
        /// Logs the application's bundle identifier with the failure and reports false through the
        /// init callback.
        /// </summary>
        private void HandleInitializationFailed()
        {
            LogIt.Warn(this, "Initialization failed for bundle id " + Application.bundleIdentifier);
            DispatchInitializationCallback(false);
        }

        private void DispatchInitializationCallback(bool success)
        {
            try
            {
                if (InitializationCallback == null)
                {
                    LogIt.Error(this, "Initialized but no one is listening");
                }
                else
                {
                    // Copied and cleared before invoking, so the callback runs at most once even
                    // if it throws.
                    Action<bool> callback = InitializationCallback;
                    InitializationCallback = null;
                    callback(success);
                }
            }
            catch (Exception eks)
            {
                LogIt.Error(this, "DispatchInitializationCallback got " + eks + ": " + eks.Message);
            }
        }
        #endregion
        #region Init
        /// <summary>
        /// Only a StandardPurchasingModule is changed; it selects the fake-store UI mode,
        /// DeveloperUser when the flag is true and StandardUser otherwise.
        /// </summary>
        private void SetDebugUiMode(IPurchasingModule purchasingModule, bool enableDebugLogging)
        {
            StandardPurchasingModule spm = purchasingModule as StandardPurchasingModule;
            if (spm == null)
            {
                LogIt.Error(this, "Did not recieve a StandardPurchasingModule");
                return;
            }

            FakeStoreUIMode mode = (enableDebugLogging) ? FakeStoreUIMode.DeveloperUser : FakeStoreUIMode.StandardUser;
            spm.useFakeStoreUIMode = mode;
        }

        /// <summary>
        /// Adds each id as a consumable and skips empty ids and ids the builder already holds,
        /// scanning its products for each id. Example: ["a","b","a"] adds a and b and logs the
        /// second a as a double add.
        /// </summary>
        private void AddProductIds(ConfigurationBuilder configurationBuilder, string[] productIds)
        {
            try
            {

                if (configurationBuilder == null)
                {
                    LogIt.Error(this, "Cannot add products to a null configurationBuilder");
                    return;
                }

                if (productIds == null || productIds.Length <= 0)
                {
                    LogIt.Error(this, "No products to add to configurationBuilder");
                    return;
                }

                for (int i = 0; i < productIds.Length; i++)
                {
                    string sku = productIds[i];
                    if (string.IsNullOrEmpty(sku))
                    {
                        LogIt.Error(this, "Received a null or empty sku");
                        continue;
                    }

                    bool doubleAdding = false;
                    foreach (ProductDefinition pd in configurationBuilder.products)
                    {
                        if (pd.id == sku)
                        {
                            LogIt.Error(this, "Double adding " + sku);
                            doubleAdding = true;
                            break;
                        }
                    }

                    if (!doubleAdding)
                    {
                        configurationBuilder.AddProduct(sku, ProductType.Consumable);
                    }
                }

            }
            catch (Exception eks)
            {
                LogIt.Error(this, "AddProductIds got " + eks + ": " + eks.Message);
            }
        }

        #endregion
        #region Queries
        /// <summary>
        /// True only with a controller that reports at least one product. A null controller is
        /// logged only when the network is reachable.
        /// </summary>
        public bool PurchaseEnabled()
        {
            if (StoreController == null)
            {
                if (Application.internetReachability != NetworkReachability.NotReachable) { LogIt.Error(this, "PurchaseEnabled is false because of a null StoreController."); }
                return false;
            }

            Product[] allProducts = (StoreController == null || StoreController.products == null) ? null : StoreController.products.all;
            if (allProducts == null || allProducts.Length <= 0)
            {
                LogIt.Error(this, "missing products");
                return false;
            }

            return true;
        }

        public bool HasProductDataFor(string sku)
        {
            Product product = GetProductData(sku);
            if (product == null) { LogIt.Error(this, "Cannot find product data for " + sku); }

            return product != null;
        }

        /// <summary>
        /// Returns the store's localized price string; a null return covers an empty sku, an
        /// unknown product, missing metadata or any exception.
        /// </summary>
        public string GetProductPrice(string sku)
        {
            try
            {
                if (string.IsNullOrEmpty(sku))
                {
                    LogIt.Error(this, "Cannot get price of a null or empty sku");
                    return null;
                }

                Product product = GetProductData(sku);
                if (product == null || product.metadata == null)
                {
                    LogIt.Error(this, "Cannot find product data for sku " + sku + ". Time.frameCount: " + Time.frameCount);
                    return null;
                }

                return product.metadata.localizedPriceString;
            }
            catch (Exception eks)
            {
                LogIt.Error(this, "GetProductPrice received " + eks + ": " + eks.Message);
                return null;
            }
        }

        /// <summary>
        /// Looks the sku up with WithID on the controller's product collection. It returns null for
        /// an empty sku, before initialization, or when no products are present, and the log
        /// separates initialization that has not started from initialization still in progress.
        /// </summary>
        private Product GetProductData(string sku)
        {
            try
            {
                if (string.IsNullOrEmpty(sku))
                {
                    LogIt.Error(this, "null or empty itemId");
                    return null;
                }

                if (StoreController == null)
                {
                    if (InitializationTimeStart < 0)
                    {
                        LogIt.Error(this, "No product data because we have not started initialization");
                    }
                    else
                    {
                        float secondsSinceInitialization = Time.time - InitializationTimeStart;
                        LogIt.Error(this, "No product data because we have not initialized. Started initialization " + secondsSinceInitialization + " seconds ago.");
                    }
                    return null;
                }

                if (StoreController.products == null)
                {
                    LogIt.Error(this, "missing product data");
                    return null;
                }

                return StoreController.products.WithID(sku);
            }
            catch (Exception eks)
            {
                LogIt.Error(this, "GetProductData recieved " + eks + ": " + eks.Message);
                return null;
            }
        }
        #endregion
        #region Purchasing
        /// <summary>
        /// Rejects in order: a purchase already pending, which invokes the new callback with false;
        /// an empty sku; a null callback; and an sku without product data. Only the first of these
        /// invokes the callback.
        /// </summary>
        public void PurchaseProduct(string sku, Action<string, Product, bool, Action> resultCallback)
        {
            if (PurchaseCallback != null)
            {
                LogIt.Error(this, "Simulaneous purchasing not supported");
                if (resultCallback != null) { resultCallback.Invoke(sku, null, false, null); }
                return;
            }

            if (string.IsNullOrEmpty(sku))
            {
                LogIt.Error(this, "null or empty sku");
                return;
            }

            if (resultCallback == null)
            {
                LogIt.Error(this, "null resultCallback");
                return;
            }

            if (!HasProductDataFor(sku))
            {
                LogIt.Error(this, "Product " + sku + " doesn't exist or was not loaded on initialization");
                return;
            }

            // Registered before the unfulfilled check, so the revalidation path below can dispatch
            // to it.
            PurchaseCallback = resultCallback;

            List<Product> unfulfilled = GetUnfulfilledProducts();
            if (unfulfilled != null)
            {
                for (int i = 0; i < unfulfilled.Count; i++)
                {
                    if (unfulfilled[i] == null || unfulfilled[i].definition == null || string.IsNullOrEmpty(unfulfilled[i].definition.id))
                    {
                        LogIt.Error(this, "Check for unfulfilled products is missing definition id.");
                        continue;
                    }

                    string unfulfilledSku = unfulfilled[i].definition.id;
                    // A still-unfulfilled product with the same sku is revalidated instead of
                    // bought again, and the caller receives its existing purchase with a
                    // fulfillment action.
                    if (unfulfilledSku == sku)
                    {
                        LogIt.Error(this, "Player is attempting to purchase an unfulfilled sku");

                        ValidatePurchase(unfulfilled[i]);
                        return;
                    }
                }
            }
            // The result arrives later through the StoreListener events and HandlePurchaseSuccess
            // or HandlePurchaseFailure.
            StoreController.InitiatePurchase(sku);
        }
        #endregion

        private enum PurchasingState
        {
            Uninitialized = 0,
            InitializingService = 1,
            Idle = 2,
            PurchasingFromStore = 3,
            Verifying = 4,
        }
    }
}
