/*
 * Shows a target fill value on a UI image, optionally easing the displayed value toward it.
 * Setting fillAmount stores the target and, with transitions on, computes a per-second rate so the
 * change takes transitionDuration seconds. Update then steps pseudoAmount, whose setter clamps it
 * so it never passes the target, and raises TransitionDoneEvent when it lands exactly.
 * SetInitialValue sets both values so no easing happens.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace QuameVio.BubbleShooter
{
	public class UIImagerFillMeter : MonoBehaviour
	{
		[SerializeField]
		private Image image;
		/// <summary>
		/// Starts with an empty handler so Update can raise it without a null check.
		/// </summary>
		public event Action<float> TransitionDoneEvent = delegate { };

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
						// Example: displayed 0.2, target 0.7, duration 0.5 gives 1.0 per second,
						// so the target is reached after 0.5 seconds.
						m_increment = diff / transitionDuration;
					}
					else
					{
						image.fillAmount = m_fillAmount;
					}
				}
			}
		}

		private float pseudoAmount
		{
			get
			{
				return m_pseudoAmount;
			}
			set
			{
				if (value >= m_pseudoAmount)
				{
					m_pseudoAmount = Mathf.Min(value, this.fillAmount);
				}
				else
				{
					m_pseudoAmount = Mathf.Max(value, this.fillAmount);
				}
				if (image == null)
				{
					LogIt.Error(this, "null image");
					return;
				}
				image.fillAmount = m_pseudoAmount;
			}
		}

		internal void Begin()
		{
			image.enabled = true;
		}

		internal void Finish()
		{
			image.enabled = false;
		}

		void Update()
		{
			if (hasTransitionEffect && pseudoAmount != fillAmount)
			{
				pseudoAmount += m_increment * Time.deltaTime;
				if (pseudoAmount == fillAmount)
				{
					TransitionDoneEvent(pseudoAmount);
				}
			}
		}

		public void SetInitialValue(float value)
		{
			this.fillAmount = value;
			this.pseudoAmount = value;
		}
	}
}
