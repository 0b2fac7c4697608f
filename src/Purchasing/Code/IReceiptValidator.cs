/*
 * Checks a bought product and reports the result through a callback.
 */
using System;
using UnityEngine.Purchasing;

namespace QuameVio.Purchasing
{
    public interface IReceiptValidator
    {
        void Validate(Product validatingProduct, Action<bool, Product> handleValidationComplete);
    }
}
