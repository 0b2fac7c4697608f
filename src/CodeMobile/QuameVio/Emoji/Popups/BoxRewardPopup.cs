/*
 * Shows an awarded item, either inside an animated box or on its own, and grants the item when the
 * popup's outro finishes. Init must run before the popup opens, because the intro reads the boxed
 * flag and the outro awards the stored item. Init instantiates the item's prefab under one of two
 * placements. Disable, outro end and every new Init destroy that instance and reset the box
 * animation.
 */
using UnityEngine;
using QuameVio.Frameworks.Localization;
using QuameVio.BubbleShooter;
using UnityEngine.UI;

namespace QuameVio.Emoji
{
    public class BoxRewardPopup : ConfirmPopup
    {

        [SerializeField]
        private Text m_AmountAwardedText;
        [SerializeField]
        private Text m_noBoxAmountAwardedText;
        [SerializeField]
        private Transform m_rewardPlacement;
        [SerializeField]
        private Transform m_noBoxRewardPlacement;
        [SerializeField]
        private Animator m_BoxAnimation;

        private GameObject m_instance;

        private ItemData m_item;

        private bool m_boxed;


        protected override void OnDisable()
        {
            CleanUpInstance();
            base.OnDisable();
        }


        protected override void OnIntroStart()
        {
            m_AmountAwardedText.gameObject.SetActive(m_boxed);
            if (m_boxed == true)
            {
                m_BoxAnimation.SetBool("MissionReward", true);
            }
            base.OnIntroStart();
        }

        protected override void OnOutroEnd()
        {
            ItemService.AwardItem(m_item, Sony.CurrencyEffectorEnum.DAILYGIFT);
            CleanUpInstance();
            base.OnOutroEnd();
        }


        public void Init(ItemData item, bool boxed)
        {
            m_item = item;
            m_boxed = boxed;
            // Quantity label: 1 shows nothing, 2 shows "X2", and 3 or more shows something like "+
            // 5".
            if (item.itemQuantity == 1)
            {
                m_AmountAwardedText.text = string.Empty;
            }
            else if (item.itemQuantity < 3)
            {
                m_AmountAwardedText.text = "X" + item.itemQuantity.ToString();
            }
            else
            {
                m_AmountAwardedText.text = "+ " + item.itemQuantity.ToString();
            }
            CleanUpInstance();          
            m_instance = Instantiate(item.prefab);
            // A boxed reward keeps its amount on the box's text, which the intro reveals; an
            // unboxed reward copies the amount to the separate label instead.
            if (m_boxed == true)
            {
                m_noBoxAmountAwardedText.text = string.Empty;
                m_instance.transform.ParentToAndReset(m_rewardPlacement);
            }
            else
            {
                m_noBoxAmountAwardedText.text = m_AmountAwardedText.text;
                m_instance.transform.ParentToAndReset(m_noBoxRewardPlacement);
            }
        }



        private void CleanUpInstance()
        {
            // The animator flag is reset only when an instance existed, so repeated calls do
            // nothing extra.
            if (m_instance != null)
            {

                DestroyObject(m_instance);
                m_instance = null;
                m_BoxAnimation.SetBool("MissionReward", false);
            }
        }

    }
}
