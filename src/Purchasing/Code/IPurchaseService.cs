/*
 * Purchase API: it is set up with product ids, a key and a receipt validator, then more SKUs can
 * be added and products bought by SKU, with results given through callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace QuameVio.Purchasing
{
    public interface IPurchaseService
    {
        void InitService(string[] productIds, string androidPublicKey, IReceiptValidator validator, bool enableDebugLogging, Action<bool> initResultCallback);
        void AddSKUs(List<string> skus);
        bool PurchaseEnabled();
        void PurchaseProduct(string sku, Action<string, Product, bool, Action> resultCallback);
    }
}
