/*
 * Popup that passes its sound-effect and music toggle changes on as SfxToggleEvent and
 * BgmToggleEvent. Listeners are added on enable and removed on disable, so a hidden popup raises
 * nothing and showing it again does not add a second listener.
 */
using System;
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Emoji
{
    public class SettingsPopup : ClosePopup
    {
        [SerializeField]
        private Toggle m_sfxToggle;
        [SerializeField]
        private Toggle m_bgmToggle;
        [SerializeField]
        private FacebookButton m_facebookButton;

        public PopupService popupService { get; set; }

        public event Action<bool> SfxToggleEvent;
        public event Action<bool> BgmToggleEvent;

        /// <summary>
        /// Setting Toggle.isOn to a new value fires onValueChanged, so while the popup is enabled
        /// this also raises SfxToggleEvent; the music setter behaves the same way.
        /// </summary>
        public void SetSfxToggleValue(bool isOn)
        {
            m_sfxToggle.isOn = isOn;
        }

        public void SetBgmToggleValue(bool isOn)
        {
            m_bgmToggle.isOn = isOn;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_sfxToggle.onValueChanged.AddListener(OnSfxToggled);
            m_bgmToggle.onValueChanged.AddListener(OnBgmToggled);
            // Connects to Facebook or logs out; hidden from players under age, as in the inbox and the leaderboard.
            // The pause popup, a SettingsPopup too, has no Facebook button.
            if (m_facebookButton != null)
            {
                m_facebookButton.gameObject.SetActive(!CoppaCompliance.IsUnderAge);
                m_facebookButton.IsActive = true;
            }
        }

        protected override void OnDisable()
        {
            m_sfxToggle.onValueChanged.RemoveListener(OnSfxToggled);
            m_bgmToggle.onValueChanged.RemoveListener(OnBgmToggled);
            base.OnDisable();
        }

        private void OnSfxToggled(bool isOn)
        {
            // With no subscriber, the change goes no further.
            if (SfxToggleEvent != null) SfxToggleEvent(isOn);
        }

        private void OnBgmToggled(bool isOn)
        {
            if (BgmToggleEvent != null) BgmToggleEvent(isOn);
        }
    }
}
