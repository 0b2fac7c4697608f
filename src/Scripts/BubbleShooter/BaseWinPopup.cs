/*
 * A confirm popup for a won level that shows the level number, a score and an animated star count.
 * Callers set levelIndex, score and starCount before it opens. Intro start resets the score text
 * and the star animator to zero, and intro end pushes the stored score and star count, so the
 * score counts up and the stars animate only after the popup has arrived.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter
{
	public class BaseWinPopup : ConfirmPopup
	{
		[SerializeField]
		private Text levelNumber;

		[SerializeField]
		private UITextInteger scoreText;

		[SerializeField]
		private bool showLevelNumberOnly;

		[SerializeField]
		protected Animator starsAnimator;

		[SerializeField]
		protected string starCountParameter;

		private int m_levelIndex;
		private int m_score;

		public Text LevelTitleText { get { return levelNumber; } }

		public int levelIndex
		{
			get
			{
				return m_levelIndex;
			}
			set
			{
				m_levelIndex = value;
				if (showLevelNumberOnly)
				{
					// levelIndex is zero-based: index 4 shows "5", or "Level 5" when the
					// number-only flag is off.
					levelNumber.text = (value + 1).ToString();
				}
				else
				{
					levelNumber.text = "Level " + (value + 1);
				}

			}
		}
		public int score
		{
			get
			{
				return m_score;
			}
			set
			{
				m_score = value;
				// Also updates the text at once; OnIntroStart later resets it to 0 so the count
				// starts again.
				scoreText.amount = m_score;
			}
		}

		public int starCount { get; set; }

		protected override void OnIntroStart()
		{
			base.OnIntroStart();

			scoreText.amount = 0;
			if (starsAnimator)
			{
				starsAnimator.SetInteger(starCountParameter, 0);
			}
			else
			{
				Debug.LogWarning(this + " has no starsAnimator.");
			}
		}

		protected override void OnIntroEnd()
		{
			base.OnIntroEnd();

			scoreText.amount = score;

			if (starsAnimator)
			{
				starsAnimator.gameObject.SetActive(true);
				starsAnimator.SetInteger(starCountParameter, starCount);
			}
			else
			{
				Debug.LogWarning(this + " has no starsAnimator.");
			}
		}
	}
}
