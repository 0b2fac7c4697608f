/*
 * Drives a fill meter with three star markers placed along the line between two transforms.
 * Setting a star's fill fraction moves its marker that fraction of the way from start to end.
 * Setting fillAmount clamps it to 0..1, forwards it to the image meter and activates every star
 * whose threshold the fill has reached. Stars are checked only when fillAmount is set, so
 * thresholds should be set first.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public class ScoreMeter : MonoBehaviour, IScoreMeter
	{
		public UIImagerFillMeter imageFillMeter;
		public ScoreMeterStar star1;
		public ScoreMeterStar star2;
		public ScoreMeterStar star3;
		public Transform startPosition;
		public Transform endPosition;

		private float m_fillAmount;
		private float m_star1Fill;
		private float m_star2Fill;
		private float m_star3Fill;

		public float star1Fill
		{
			get
			{
				return m_star1Fill;
			}
			set
			{
				m_star1Fill = value;
				SetPositionOnMeter(star1.transform, m_star1Fill);
			}
		}
		public float star2Fill
		{
			get
			{
				return m_star2Fill;
			}
			set
			{
				m_star2Fill = value;
				SetPositionOnMeter(star2.transform, m_star2Fill);
			}
		}
		public float star3Fill
		{
			get
			{
				return m_star3Fill;
			}
			set
			{
				m_star3Fill = value;
				SetPositionOnMeter(star3.transform, m_star3Fill);
			}
		}

		public float fillAmount
		{
			get
			{
				return m_fillAmount;
			}
			set
			{
				m_fillAmount = Mathf.Clamp01(value);
				imageFillMeter.fillAmount = m_fillAmount;

				// Thresholds start at 0, so any fill set before they are assigned activates all
				// three stars.
				if (m_fillAmount >= star1Fill && !star1.isActive)
				{
					star1.Activate();
				}

				if (m_fillAmount >= star2Fill && !star2.isActive)
				{
					star2.Activate();
				}

				if (m_fillAmount >= star3Fill && !star3.isActive)
				{
					star3.Activate();
				}
			}
		}

		private void SetPositionOnMeter(Transform t, float percent)
		{
			// A linear interpolation: percent 0.25 with start at (0,0,0) and end at (8,0,0) gives
			// (2,0,0); values outside 0..1 land beyond the ends.
			t.position = startPosition.position + (percent * (endPosition.position - startPosition.position).normalized * (endPosition.position - startPosition.position).magnitude);
		}
	}
}
