/*
 * Reasons a purchase can fail: unknown, no internet, or not enabled.
 */
namespace QuameVio.Emoji
{
    public enum PurchaseFailReasonEnum
    {
        PurchaseFailed_Unknown,
        PurchaseFailed_NoInternet,
        PurchaseFailed_NotEnabled
    }
}
