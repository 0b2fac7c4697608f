using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using QuameVio.Purchasing;
using QuameVio.ServerService;

namespace QuameVio.Emoji
{
    /// <summary>
    /// Real-money gem store. The cover blocks input while a purchase is in flight, and the result
    /// is reported through the two events.
    /// </summary>
    public class GemStorePopup : QuameVio.BubbleShooter.ClosePopup, IPurchasingPopup
    {
        #region INSPECTOR
        [SerializeField] private List<PurchasingPopupButton> items = new List<PurchasingPopupButton>();
        [SerializeField] private GameObject m_cover = null;                     // purchase cover
        #endregion

        #region CONTRACT

        /// <summary>
        /// Called when the RealMoneyGemStorePopup successfully fulfills a purchase and determines gems were awarded.
        /// The ItemData passed is the produce that was purchased.   Used to trigger show of the reward screens.
        /// </summary>
        public System.Action<ItemData> PurchaseSuccessfulShowRewardPopupEvent = null;

        /// <summary>
        /// Called when the RealMoneyGemStorePopup encounters a failure fulfilling a purchase and the gems were not awarded.
        /// The ItemData passed is the produce that was purchased.
        /// </summary>
        public System.Action<ItemData, PurchaseFailReasonEnum> PurchaseFailedEvent = null;

        #endregion
        #region THIS
        /// <summary>
        /// When set, the purchase callback uses deeplinkItem instead of looking the item up by SKU.
        /// It is reset at the end of HandlePurchaseCallback.
        /// </summary>
        private bool isCurrentlyBuyingDeeplink;
        private ItemData deeplinkItem;
        #endregion

        #region CALLBACKS
        protected override void OnEnable()
        {
            base.OnEnable();
        }

        // NEW EXIT STATEMENT TO PREVENT 'OBJECT NOT DETECTED' ERRORS
        protected override void OnDisable()
        {
            base.OnDisable();
        }
        // END EXIT STATEMENT...

        protected override void OnIntroStart()
        {
            base.OnIntroStart();

            // Buttons are rebuilt on every intro, so changed ArBTestingService amounts take effect
            // the next time the popup opens.
            InitializeButtons();

            // setup for toggle state
            m_cover.SetActive(false);
        }

        protected override void OnOutroEnd()
        {
            // clear the cover if it is active
            m_cover.SetActive(false);
            base.OnOutroEnd();
        }
        #endregion

        #region PUBLIC MEMBERS

        /// <summary>
        /// Initialize the button UI for buy gems
        /// </summary>
        private void InitializeButtons()
        {
            // Needs at least six buttons in items. The quantity is written onto the item returned
            // by ItemService, not onto a copy made here.
            items[0].item = ItemService.GetItemByName("GemPack1");
            items[0].item.itemQuantity = ArBTestingService.GetInt(ArBTestingService.DataPoint.GemPack1Amount);
            items[0].Init(this);

            items[1].item = ItemService.GetItemByName("GemPack2");
            items[1].item.itemQuantity = ArBTestingService.GetInt(ArBTestingService.DataPoint.GemPack2Amount);
            items[1].Init(this);

            items[2].item = ItemService.GetItemByName("GemPack3");
            items[2].item.itemQuantity = ArBTestingService.GetInt(ArBTestingService.DataPoint.GemPack3Amount);
            items[2].Init(this);

            items[3].item = ItemService.GetItemByName("GemPack4");
            items[3].item.itemQuantity = ArBTestingService.GetInt(ArBTestingService.DataPoint.GemPack4Amount);
            items[3].Init(this);

            items[4].item = ItemService.GetItemByName("GemPack5");
            items[4].item.itemQuantity = ArBTestingService.GetInt(ArBTestingService.DataPoint.GemPack5Amount);
            items[4].Init(this);

            items[5].item = ItemService.GetItemByName("GemPack6");
            items[5].item.itemQuantity = ArBTestingService.GetInt(ArBTestingService.DataPoint.GemPack6Amount);
            items[5].Init(this);
        }

        public void OnPurchasePressedTrigger(ItemData thisItem)
        {
            this.BuyGems(thisItem);
        }

        /// <summary>
        /// Build an item for a deeplinked gem pack and start its purchase
        /// </summary>
        public void BuyDeeplink(string sku, int rewardAmount, int artTier)
        {
            isCurrentlyBuyingDeeplink = true;

            deeplinkItem = new ItemData();
            deeplinkItem.sku = sku;
            deeplinkItem.itemType = ItemType.Gems;
            deeplinkItem.itemQuantity = rewardAmount;
            // Only the art is borrowed from a store pack, e.g. artTier 3 uses "GemPack3". The SKU
            // and quantity come from the caller.
            deeplinkItem.prefab = ItemService.GetItemByName("GemPack" + artTier).prefab;

            BuyGems(deeplinkItem);
        }
        #endregion

        #region PURCHASE PRODUCT
        /// <summary>
        /// Show the cover, check the connection and request the purchase of the gem pack
        /// </summary>
        private void BuyGems(ItemData item)
        {
            // toggle the cover
            m_cover.SetActive(true);

            // Every result path hides the cover again, through PurchaseSuccessComplete or
            // PurchaseFailed.
            if (PurchaseService.Instance.PurchaseEnabled())
            {
                // The connection check is asynchronous. The store purchase starts only once it
                // reports a connection.
                Utils.MBSingleton<BaseServiceLoader>.Get.GetService<InternetChecker>().ForceInternetCheckNow((hasInternet) =>
                {
                    if (hasInternet)
                    {
                        PurchaseService.Instance.PurchaseProduct(item.sku, HandlePurchaseCallback);
                    }
                    else
                    {
                        PurchaseFailed(item, PurchaseFailReasonEnum.PurchaseFailed_NoInternet);
                    }
                });
            }
            else
            {
                PurchaseFailed(item, PurchaseFailReasonEnum.PurchaseFailed_NotEnabled);
            }
        }

        private void HandlePurchaseCallback(string sku, Product productInfo, bool success, System.Action fullfillmentCallback)
        {
            ItemData item;

            if (this.isCurrentlyBuyingDeeplink)
            {
                item = this.deeplinkItem;
            }
            else
            {
                item = ItemService.GetItemBySku(sku);
            }

            if (success)
            {
                // The purchase is fulfilled before gems are credited and the success event fires.
                fullfillmentCallback();
                this.PurchaseSuccessComplete(item);
            }
            else
            {
                this.PurchaseFailed(item, PurchaseFailReasonEnum.PurchaseFailed_Unknown);
            }

            // Sent on both success and failure, with the item's quantity.
            Sony.Analytics.RealTransactionEvent(productInfo, "gems", item.itemQuantity);

            this.isCurrentlyBuyingDeeplink = false;
        }
        #endregion
        #region PURCHASE RESULTS

        private IEnumerator WaitThenAwardGems(ItemData item)
        {
            yield return new WaitForSeconds(2.0f);

            // we gave it to them
            PurchaseSuccessComplete(item);
        }

        // we gave it to the player
        // they had the money to spent
        private void PurchaseSuccessComplete(ItemData thisItem)
        {
            // toggle the cover
            m_cover.SetActive(false);

            // SW_3435, tracking do need to use the tracking method and it must be as an earned because the first char we use Recieved, but is purchased
            SaveService.Instance.playerData.ReceivedCurrencyTracked(thisItem.itemQuantity, "Real Money Gem Purchase - " + thisItem.name, CurrencyTypeEnum.GEMS, true, Sony.CurrencyEffectorEnum.BUYGEMS);
            // Saved before the success event, so any save done by a listener comes after the gems
            // are recorded.
            SaveService.Instance.Save(false);

            if (PurchaseSuccessfulShowRewardPopupEvent != null)
                PurchaseSuccessfulShowRewardPopupEvent(thisItem);//this has to come first because now GameOverObjectiveBox calls save. Ideally, it shouldn't but not going to tackle that now.
        }

        private void PurchaseFailed(ItemData thisItem, PurchaseFailReasonEnum reason)
        {
            // toggle the cover
            m_cover.SetActive(false);

            // With no subscriber, a failure only hides the cover.
            if (PurchaseFailedEvent != null)
                PurchaseFailedEvent(thisItem, reason);
        }
        #endregion
    }
}
