/*
 * Init stores the shooter, then Setup finds the score text and meter, places the meter's star
 * marks against the three-star score, and shows the current score; after that, every score change
 * updates both. The meter fills as a fraction of starScore3, so reaching that score fills it.
 * Pause clicks are passed on through PauseEvent, with Bind adding the button listener and UnBind
 * removing it. OnDestroy drops both the listener and the score subscription.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter
{
    // The in-level HUD: pause button, score text and score meter (found among its children).
    public class BaseGameplayHUD : AnimatorPopup
    {
        [SerializeField]
        protected Button pauseButton;

        protected BubbleShooter bubbleShooter;

        private IUITextInteger m_scoreText;
        private IScoreMeter m_scoreMeter;

        public event Action PauseEvent;

        public virtual void Init(Camera uiCamera, BubbleShooter bubbleShooter)
        {
            this.bubbleShooter = bubbleShooter;
            Setup();
            // Subscribing after Setup, which already showed the current score, means the first
            // change event updates from there.
            bubbleShooter.ScoreChangedEvent += OnScoreChanged;
        }

        public virtual void StartGame()
        {
        }

        protected virtual void Setup()
        {
            m_scoreText = GetComponentInChildren<IUITextInteger>();
            m_scoreMeter = GetComponentInChildren<IScoreMeter>();
            // A three-star score of zero or less skips the marks and avoids dividing by it; for
            // example, star scores of 1000, 2000 and 4000 put the marks at 0.25, 0.5 and 1.
            if (m_scoreMeter != null && bubbleShooter.starScore3 > 0)
            {
                m_scoreMeter.star1Fill = (float)bubbleShooter.starScore1 / bubbleShooter.starScore3;
                m_scoreMeter.star2Fill = (float)bubbleShooter.starScore2 / bubbleShooter.starScore3;
                m_scoreMeter.star3Fill = 1f;
            }
            OnScoreChanged(bubbleShooter.score);
        }

        protected virtual void Bind()
        {
            if (pauseButton != null)
            {
                // Removing first means calling Bind twice still leaves a single listener.
                pauseButton.onClick.RemoveListener(OnPauseClicked);
                pauseButton.onClick.AddListener(OnPauseClicked);
            }
        }

        protected virtual void UnBind()
        {
            if (pauseButton != null)
            {
                pauseButton.onClick.RemoveListener(OnPauseClicked);
            }
        }

        protected virtual void OnDestroy()
        {
            UnBind();
            if (bubbleShooter != null)
            {
                bubbleShooter.ScoreChangedEvent -= OnScoreChanged;
            }
        }

        private void OnPauseClicked()
        {
            if (PauseEvent != null) PauseEvent();
        }

        private void OnScoreChanged(int score)
        {
            if (m_scoreText != null)
            {
                m_scoreText.amount = score;
            }
            if (m_scoreMeter != null && bubbleShooter.starScore3 > 0)
            {
                // The value is not clamped here: a score of 5000 against a three-star score of
                // 4000 passes 1.25.
                m_scoreMeter.fillAmount = (float)score / bubbleShooter.starScore3;
            }
        }
    }
}
