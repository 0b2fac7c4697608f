/*
 * Confirmation popup shown after a purchase. Init records the item, shows its quantity as a
 * plus-prefixed amount, hides the sale amount text, and spawns a copy of the item's prefab under
 * the pack placement. The copy is destroyed when the popup disables, when its outro ends, and
 * before each new Init, so at most one copy exists at a time.
 */
using QuameVio.Emoji;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter
{
    public class PurchaseSuccessfulPopup : ConfirmCancelPopup
    {
        [SerializeField]
        Text AmountAwardedText;
        [SerializeField]
        Transform m_coinPackPlacement;
        [SerializeField]
        GameObject m_starterCoinPackSuccessImage;
        [SerializeField]
        Text m_saleAmountAwardedText;

        public ItemData lastItem;
        GameObject m_instance;

        protected override void OnDisable()
        {
            CleanUpInstance();
            base.OnDisable();
        }

        protected override void OnOutroEnd()
        {
            CleanUpInstance();
            base.OnOutroEnd();
        }

        public void Init(ItemData item)
        {
            lastItem = item;
            AmountAwardedText.text = "+ " + item.itemQuantity;

            if (m_saleAmountAwardedText.gameObject.activeSelf)
            {
                m_saleAmountAwardedText.gameObject.SetActive(false);
            }

            CleanUpInstance();
            m_instance = Instantiate(item.prefab);
            m_instance.transform.ParentToAndReset(m_coinPackPlacement);

        }

        private void CleanUpInstance()
        {
            if (m_instance != null)
            {
                DestroyObject(m_instance);
                // Clearing the reference after the destroy lets later calls skip straight past the
                // check.
                m_instance = null;
            }
        }
    }
}
