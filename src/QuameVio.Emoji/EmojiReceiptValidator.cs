/*
 * Checks an in-app purchase with a remote purchase-verification call and reports the outcome.
 * Validate passes the product's id, localized price string, currency code and receipt to
 * VerifyPurchase. It then calls handleValidationComplete with the returned success flag and the
 * original product. A null handler makes it return before any request.
 */
using System;
using QuameVio.Purchasing;
using UnityEngine.Purchasing;
using QuameVio.ServerService;
using QuameVio.Threads;

namespace QuameVio
{
	/// <remarks>
	/// This is the validator for Emoji Game
	/// </remarks>
    public class EmojiReceiptValidator : IReceiptValidator
	{
        /// <summary>
        /// Attempts the verification to ensure authentic purchase, then announces the result.
        /// </summary>
        public void Validate(Product validatingProduct, Action<bool, Product> handleValidationComplete)
		{
			// With no handler, nothing can be reported, so verification is not requested.
			if (handleValidationComplete == null)
			{
				LogIt.Error(this, "Cannot announce validation results.");
				return;
			}

            // Verify the purchase.
            Action<bool, Product> verifyResultCallback = (bool wasSuccessful, Product product) =>
            {
                Action completeCallback = () =>
                {
                    if (handleValidationComplete == null)
                        LogIt.Error("SmurfsReceiptValidator", "null handleValidationComplete");
                    else
                        handleValidationComplete(wasSuccessful, product);
                };
                ThreadManager.RunOnUnityThread(completeCallback);
            };

            // Whatever thread VerifyPurchase calls back on also runs handleValidationComplete.
            Sony.SonyServices.VerifyPurchase((bool success) =>
                    {
                        handleValidationComplete(success, validatingProduct);
                    }, validatingProduct.definition.id,
                    validatingProduct.metadata.localizedPriceString,
                    validatingProduct.metadata.isoCurrencyCode,
                    validatingProduct.receipt);
            LogIt.Warn(this, "Disabled Validation for trunk until we fix Asset Importing problem");
        }
    }
}
