/*
 * Shows an integer in a Text, by default counting the displayed number toward each new amount over
 * transitionDuration seconds. Setting amount computes a per-second rate from the gap between the
 * target and the displayed pseudoAmount. Update adds rate times frame time, and the pseudoAmount
 * setter clamps the result so it stops exactly at the target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter
{
	public class UITextInteger : MonoBehaviour, IUITextInteger
	{
		[SerializeField]
		private Text text;

		private int m_amount;
		private float m_pseudoAmount;
		private float m_increment;

		[SerializeField]
		private string format = "N0";

		public int amount
		{
			get
			{
				return m_amount;
			}
			set
			{
				if (m_amount != value)
				{
					m_amount = value;
					if (hasTransitionEffect)
					{
						float diff = this.amount - this.pseudoAmount;
						m_increment = diff / transitionDuration;
					}
					else
					{
						// Without transitions the text jumps to the target and pseudoAmount is
						// left where it was.
						text.text = m_amount.ToString(format);
					}
				}
			}
		}

		[SerializeField]
		private bool m_hasTransitionEffect = true;
		public bool hasTransitionEffect { get { return m_hasTransitionEffect; } set { m_hasTransitionEffect = value; } }

		[SerializeField]
		private float m_transitionDuration = 0.5f;
		public float transitionDuration { get { return m_transitionDuration; } set { m_transitionDuration = value; } }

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
					m_pseudoAmount = Mathf.Min(value, this.amount);
				}
				else
				{
					m_pseudoAmount = Mathf.Max(value, this.amount);
				}
				// The displayed float uses the same format, so N0 rounds it: 1234.6 shows as 1,235
				// under an English culture.
				text.text = m_pseudoAmount.ToString(format);
			}
		}

		private void Update()
		{
			if (hasTransitionEffect && pseudoAmount != amount)
			{
				pseudoAmount += m_increment * Time.deltaTime;
			}
		}

		public void SetInitialValue(int value)
		{
			// Clamped toward amount like any pseudoAmount write, so amount must already be set for
			// this value to show.
			pseudoAmount = value;
		}
	}
}
