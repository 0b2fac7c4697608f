/*
 * One purchase option in a store popup. Init fills the quantity and price texts from its item and
 * stores the parent popup. A click then forwards the item to that parent's
 * OnPurchasePressedTrigger, so Init must run before the first click.
 */
using UnityEngine;
using UnityEngine.UI;
using QuameVio.Frameworks.Localization;
using QuameVio.BubbleShooter;
using System;

namespace QuameVio.Emoji
{
    public class PurchasingPopupButton : MonoBehaviour
    {
        [SerializeField]
        Button m_button;

        [SerializeField]
        Text m_currencyText;

        [SerializeField]
        Text m_priceText;

        [SerializeField]
        Animator m_animator;

        public event System.Action<string> PurchaseStartedEvent;

        public ItemData item;
        IPurchasingPopup m_parent;

        public Button button
        {
            // Falls back to the Button on the same GameObject when none is assigned in the
            // inspector.
            get { return m_button != null ? m_button : GetComponent<Button>(); }
        }

        public Animator animator
        {
            get { return m_animator; }
        }

        protected void OnEnable()
        {
            button.onClick.AddListener(PurchaseButtonClicked);
        }

        protected void OnDisable()
        {
            // Removes every listener on the button, not only the one added in OnEnable.
            button.onClick.RemoveAllListeners();
        }

        public void Init(IPurchasingPopup myParent)
        {
            // Setup currency
            if (m_currencyText)
            {
                m_currencyText.text = Localization.ConvertInt(item.itemQuantity);
            }

            // The price shows the first nonzero cost in the order real money, gems, coins. For
            // example, an item costing 0 real money and 50 gems shows 50, and one with no cost at
            // all shows question marks.
            if (item.itemCostRealMoney > 0)
            {
                m_priceText.text = Localization.ConvertFloat(item.itemCostRealMoney, "N2");
            }
            else if (item.itemCostGems > 0)
            {
                m_priceText.text = Localization.ConvertInt(item.itemCostGems);
            }
            else if (item.itemCostCoins > 0)
            {
                m_priceText.text = Localization.ConvertInt(item.itemCostCoins);
            }
            else
            {
                m_priceText.text = "???";
            }

            m_parent = myParent;
        }

        void PurchaseButtonClicked()
        {
            m_parent.OnPurchasePressedTrigger(item);
        }
    }
}
