/*
 * Pause menu popup built on the settings popup: it wires three buttons when enabled and unwires
 * them when disabled. Each press records an analytics event, then raises QuitEvent, raises
 * ReplayEvent, or falls through to the base close handling for resume. Subscribers to the two
 * events decide what quitting or replaying actually does.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Emoji
{
    public class PausePopup : SettingsPopup
    {
        [SerializeField]
        Button quitButton;
        [SerializeField]
        Button resumeButton;
        [SerializeField]
        Button replayButton;

        public event Action QuitEvent;

        public event Action ReplayEvent;

        protected override void OnEnable()
        {
            base.OnEnable();

            // Listeners are added on every enable and removed in OnDisable, so each press runs one
            // handler even after the popup has been shown many times.
            quitButton.onClick.AddListener(OnQuitButtonClicked);
            resumeButton.onClick.AddListener(OnCloseClicked);
            replayButton.onClick.AddListener(OnReplayClicked);
        }

        protected override void OnDisable()
        {
            if (quitButton) quitButton.onClick.RemoveListener(OnQuitButtonClicked);
            resumeButton.onClick.RemoveListener(OnCloseClicked);
            replayButton.onClick.RemoveListener(OnReplayClicked);

            base.OnDisable();
        }

        protected virtual void OnQuitButtonClicked()
        {
            Sony.Analytics.BasicEvent("pause_quit");
            if (QuitEvent != null) QuitEvent();
        }

        protected override void OnCloseClicked()
        {
            Sony.Analytics.BasicEvent("pause_resume");
            base.OnCloseClicked();
        }

        void OnReplayClicked()
        {
            Sony.Analytics.BasicEvent("pause_replay");
            if (ReplayEvent != null) ReplayEvent();
        }
    }
}
