/*
 * Store popup that passes button presses up to whoever assigned OnPurchasePressed. Each
 * PurchasingPopupButton holds this popup as its IPurchasingPopup parent and calls
 * OnPurchasePressedTrigger with its item. On intro start the cover and the sale timer are hidden;
 * SetupSaleTimer shows the timer again and writes a localized countdown string. A popup service is
 * found in the scene on first use and cached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuameVio.Frameworks.Localization;
using QuameVio.BubbleShooter;
using DesignPattern;

namespace QuameVio.Emoji
{
    public class PurchasingPopup : ClosePopup, IPurchasingPopup
    {
        [SerializeField]
        GameObject m_cover;
        [SerializeField]
        GameObject m_timerObject;
        [SerializeField]
        Text m_timerText;

        /// <summary>
        /// Assigned from outside; OnPurchasePressedTrigger calls it directly with the pressed item.
        /// </summary>
        public System.Action<ItemData> OnPurchasePressed;

        PopupService m_popupService;

        public List<PurchasingPopupButton> items = new List<PurchasingPopupButton>();

        public void OnPurchasePressedTrigger(ItemData thisItem)
        {
            OnPurchasePressed(thisItem);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        protected override void OnIntroStart()
        {
            base.OnIntroStart();
            InitializeButtons();

            // Because the timer is hidden here, SetupSaleTimer has to be called after the intro
            // starts, or the timer is hidden again.
            m_cover.SetActive(false);
            m_timerObject.gameObject.SetActive(false);
        }

        public void SetupSaleTimer(TimeSpan timeLeft)
        {
            // The timer is activated only when inactive, so calling this again just to refresh the
            // text leaves the object as it is.
            if(!m_timerObject.activeSelf)
            {
                m_timerObject.gameObject.SetActive(true);
            }
            
            if(m_timerText != null)
            { 
                // Builds the countdown from the remaining time, a localized prefix, and plural and
                // singular labels for days and hours.
                m_timerText.text = DateTimeTools.GetSimpleTimeStringFromTimeLeft(QuameVio.Frameworks.Localization.Localization.GetText("OfferEnds")
                            , timeLeft
                            , QuameVio.Frameworks.Localization.Localization.GetText("UnlimitedLives_Timer_Days")
                            , QuameVio.Frameworks.Localization.Localization.GetText("UnlimitedLives_Timer_Day")
                            , QuameVio.Frameworks.Localization.Localization.GetText("UnlimitedLives_Timer_Hours")
                            , QuameVio.Frameworks.Localization.Localization.GetText("UnlimitedLives_Timer_Hour")
                            , timeStampOrientation: true);
            }

        }

        protected override void OnOutroEnd()
        {
            base.OnOutroEnd();
        }

        void InitializeButtons()
        {

        }

        protected override void OnCloseClicked()
        {
            base.OnCloseClicked();
        }

        PopupService popupService
        {
            get
            {
                // The scene search runs only until a service is found; after that the cached
                // reference is returned.
                if (m_popupService == null)
                {
                    m_popupService = FindObjectOfType<PopupService>();
                }
                return m_popupService;
            }
        }
    }
}
