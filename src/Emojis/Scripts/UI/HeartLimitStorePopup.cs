/*
 * A store popup for raising the heart refill limit. InitializeButtons, called from outside rather
 * than on intro, binds four buttons to items, takes their coin costs from A/B testing values, and
 * sets each button's interactable flag and animator state from the player's current limit.
 * Pressing a button only forwards the item through RequestPurchaseOfEvent; the purchase itself is
 * left to whoever subscribes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace QuameVio.Emoji
{    
    public class HeartLimitStorePopup : QuameVio.BubbleShooter.ConfirmCancelPopup, IPurchasingPopup
    {   
        #region INSPECTOR
        /// <summary>
        /// Expected order: steps to limits 6, 7 and 8, then the shortcut that buys all remaining
        /// steps.
        /// </summary>
        [SerializeField] private List<PurchasingPopupButton> items = new List<PurchasingPopupButton>();
        #endregion

        #region CONTRACT

        /// <summary>
        /// When a purchase is requested by the popup, this event is triggered.
        /// </summary>
        public System.Action<ItemData> RequestPurchaseOfEvent = null;

        #endregion

        #region CALLBACKS
        protected override void OnEnable ()
        {
            base.OnEnable ();
        }

        // NEW EXIT STATEMENT TO PREVENT 'OBJECT NOT DETECTED' ERRORS
        protected override void OnDisable()
        {
            base.OnDisable();
        }
        // END EXIT STATEMENT...

        protected override void OnIntroStart ()
        {
            base.OnIntroStart ();
        }
        
        protected override void OnOutroEnd ()
        {
            base.OnOutroEnd ();
        }
        #endregion

        /// <summary>
        /// Create a list of the buttons for buy, and disable the ones that are not available
        /// </summary>
        public void InitializeButtons()
        {
            // Items and costs are bound only when at least four buttons are configured.
            if( items.Count >= 4)
            {
                items[0].item = ItemService.GetItemByName("HeartRefill6");
                items[0].item.itemCostCoins = ArBTestingService.GetInt(ArBTestingService.DataPoint.HeartLimitIncrease1Cost);
                items[0].Init(this);

                items[1].item = ItemService.GetItemByName("HeartRefill7");
                items[1].item.itemCostCoins = ArBTestingService.GetInt(ArBTestingService.DataPoint.HeartLimitIncrease2Cost);
                items[1].Init(this);

                items[2].item = ItemService.GetItemByName("HeartRefill8");
                items[2].item.itemCostCoins = ArBTestingService.GetInt(ArBTestingService.DataPoint.HeartLimitIncrease3Cost);
                items[2].Init(this);

                items[3].item = ItemService.GetItemByName("HeartRefillAll");
                items[3].item.itemCostCoins = ArBTestingService.GetInt(ArBTestingService.DataPoint.HeartLimitShortcutCost);
                // At limit 6 the first step is already owned, so the shortcut price drops by that
                // step's cost. Example: shortcut 300 and step one 100 give 200. At limit 5 the
                // full price applies.
                if(SaveService.Instance.playerData.heartsRefillLimit == 6) {
                    items[3].item.itemCostCoins -= ArBTestingService.GetInt(ArBTestingService.DataPoint.HeartLimitIncrease1Cost);
                }
                items[3].Init(this);
            }
            
            // Animator Int 0 marks the buttons that can be bought, 1 marks steps not yet reachable
            // (and the shortcut at limit 7), and 2 marks steps already passed. Limit 8, or any
            // value outside 5 to 7, lands in default with every button disabled.
            switch( SaveService.Instance.playerData.heartsRefillLimit )
            {
                case 5:     // Purchase Limit 6
                    items[0].button.interactable = true;
                    items[0].animator.SetInteger("Int", 0);
                    items[1].button.interactable = false;
                    items[1].animator.SetInteger("Int", 1);
                    items[2].button.interactable = false;
                    items[2].animator.SetInteger("Int", 1);
                    items[3].button.interactable = true;
                    items[3].animator.SetInteger("Int", 0);
                    break;
                case 6:     // Purchase Limit 7
                    items[0].button.interactable = false;
                    items[0].animator.SetInteger("Int", 2);
                    items[1].button.interactable = true;
                    items[1].animator.SetInteger("Int", 0);
                    items[2].button.interactable = false;
                    items[2].animator.SetInteger("Int", 1);
                    items[3].button.interactable = true;
                    items[3].animator.SetInteger("Int", 0);
                    break;
                case 7:     // Purchase Limit 8
                    items[0].button.interactable = false;
                    items[0].animator.SetInteger("Int", 2);
                    items[1].button.interactable = false;
                    items[1].animator.SetInteger("Int", 2);
                    items[2].button.interactable = true;
                    items[2].animator.SetInteger("Int", 0);
                    items[3].button.interactable = false;
                    items[3].animator.SetInteger("Int", 1);
                    break;
                default:    // Can no longer purchase
                    items[0].button.interactable = false;
                    items[0].animator.SetInteger("Int", 2);
                    items[1].button.interactable = false;
                    items[1].animator.SetInteger("Int", 2);
                    items[2].button.interactable = false;
                    items[2].animator.SetInteger("Int", 2);
                    items[3].button.interactable = false;
                    items[3].animator.SetInteger("Int", 2);
                    break;
            }
        }

        public void OnPurchasePressedTrigger(ItemData thisItem)
        {
            this.BuyLifeExtender(thisItem);
        }

        /// <summary>
        /// With no subscriber, a button press does nothing.
        /// </summary>
        private void BuyLifeExtender(ItemData thisItem)
        {
            if(this.RequestPurchaseOfEvent != null)
            {
                this.RequestPurchaseOfEvent(thisItem);
            }
        }
    }
}
