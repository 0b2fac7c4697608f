/*
 * Declares one callback, OnPurchasePressedTrigger, which implementers receive with an ItemData.
 */
namespace QuameVio.Emoji
{
    public interface IPurchasingPopup
    {
        void OnPurchasePressedTrigger(ItemData thisItem);
    }
}
