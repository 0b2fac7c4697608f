/*
 * Spreads one fill value over several UI images in order, each covering an equal share of 0..1. It
 * uses the same optional easing as the single-image meter: fillAmount sets the target and rate,
 * and Update moves the clamped pseudoAmount toward it, with no completion event.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter
{
	public class UIMultipleImagerFillMeter : MonoBehaviour
	{
		[SerializeField]
		private Image[] images;

		private float m_fillAmount;
		private float m_pseudoAmount;
		private float m_increment;

		public bool hasTransitionEffect = true;
		public float transitionDuration = 0.5f;

		public float fillAmount
		{
			get
			{
				return m_fillAmount;
			}
			set
			{
				if (m_fillAmount != value)
				{
					m_fillAmount = value;
					if (hasTransitionEffect)
					{
						float diff = this.fillAmount - this.pseudoAmount;
						m_increment = diff / transitionDuration;
					}
					else
					{
						for (int i = 0; i < images.Length; i++)
						{
							// With 4 images and fill 0.6, each covers 0.25: images 0 and 1 are
							// full, image 2 gets (0.6 - 0.5) / 0.25 = 0.4 and image 3 gets 0.
							images[i].fillAmount = Mathf.Clamp01((m_fillAmount - (i * (1.0f / images.Length))) / (1.0f / images.Length));
						}
					}
				}
			}
		}

		public float pseudoAmount
		{
			get
			{
				return m_pseudoAmount;
			}
			private set
			{
				if (value >= m_pseudoAmount)
				{
					m_pseudoAmount = Mathf.Min(value, this.fillAmount);
				}
				else
				{
					m_pseudoAmount = Mathf.Max(value, this.fillAmount);
				}
				for (int i = 0; i < images.Length; i++)
				{
					images[i].fillAmount = Mathf.Clamp01((m_pseudoAmount - (i * (1.0f / images.Length))) / (1.0f / images.Length));
				}
			}
		}

		private void Update()
		{
			if (hasTransitionEffect && pseudoAmount != fillAmount)
			{
				pseudoAmount += m_increment * Time.deltaTime;
			}
		}

		public void SetInitialValue(int value)
		{
			// Goes through the clamping setter, so the value is capped at fillAmount in the
			// direction of travel; with fillAmount still 0, any positive value shows as 0.
			pseudoAmount = value;
		}
	}
}
