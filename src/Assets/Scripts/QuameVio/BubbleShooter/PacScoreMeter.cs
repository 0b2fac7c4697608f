/*
 * Drives a three-star score meter: setting fillAmount maps a score fraction onto a fill image
 * split into three segments, and activates each star, with a restarted particle burst, once the
 * value reaches that star's threshold. The thresholds are set through star1Fill to star3Fill,
 * which in the default mode also slide each star marker along the line from startPosition to
 * endPosition. Thresholds need to be set before fillAmount, because the fill image is left
 * untouched while any of them is zero or less.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class PacScoreMeter : MonoBehaviour, IScoreMeter
    {
        public UIImagerFillMeter imageFillMeter;

        public ScoreMeterStar star1;
        public ScoreMeterStar star2;
        public ScoreMeterStar star3;

        public Transform startPosition;
        public Transform endPosition;

        private float m_fillAmount;
        private float m_star1Fill, m_star2Fill, m_star3Fill;

        /// <summary>
        /// Image fill positions that bound each star's segment: star 1 covers 0 to 0.366, star 2
        /// covers 0.366 to 0.679, and star 3 runs from 0.679 up to 1.
        /// </summary>
        private const float FILL_RATE_START_STAR1 = 0f;
        private const float FILL_RATE_END_STAR1 = 0.366f;
        private const float FILL_RATE_START_STAR2 = 0.366f;
        private const float FILL_RATE_END_STAR2 = 0.679f;
        private const float FILL_RATE_START_STAR3 = 0.679f;
        private const float FILL_RATE_END_STAR3 = 0.902f;

        /// <summary>
        /// When true, the star threshold setters only store the value and leave the star markers
        /// where they are.
        /// </summary>
        [SerializeField]
        private bool alternateFillMode = false;

        /// <summary>
        /// Optional bursts; a null effect only skips the particle restart, not the star activation.
        /// </summary>
        [SerializeField]
        private ParticleSystem m_star1FillEffect = null;

        [SerializeField]
        private ParticleSystem m_star2FillEffect = null;

        [SerializeField]
        private ParticleSystem m_star3FillEffect = null;

        public float star1Fill
        {
            get
            {
                return m_star1Fill;
            }
            set
            {
                m_star1Fill = value;
                if (!alternateFillMode)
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
                if (!alternateFillMode)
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
                if (!alternateFillMode)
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
                m_fillAmount = value;

                float percent = 0;
                // Scales the fraction by the top threshold, so with star3Fill = 1 the segment
                // tests below compare the value directly against star1Fill and star2Fill.
                float thisScore = value * star3Fill;

                // With any threshold at zero or below, the segment divisions could divide by zero,
                // so the image keeps its previous fill; star activation below still runs.
                if (star1Fill > 0 && star2Fill > 0 && star3Fill > 0)
                {
                    if (thisScore <= star1Fill)                    
                    {                         
                        // Example with thresholds 0.3, 0.6 and 1: a value of 0.15 gives t = 0.5
                        // and a fill of 0.183.
                        percent = Mathf.Lerp(FILL_RATE_START_STAR1, FILL_RATE_END_STAR1, thisScore / star1Fill);
                    }
                    else if (thisScore <= star2Fill)
                    {
                        // Example with the same thresholds: 0.45 gives t = 0.15 / 0.3 = 0.5, so
                        // the fill is 0.366 + 0.313 * 0.5 = 0.5225.
                        percent = Mathf.Lerp(FILL_RATE_START_STAR2, FILL_RATE_END_STAR2, (thisScore - star1Fill) / (star2Fill - star1Fill));
                    }
                    else
                    {
                        // Mathf.Lerp clamps t to 0..1, so any score above star3Fill gives exactly
                        // 1.
                        percent = Mathf.Lerp(FILL_RATE_START_STAR3, 1f, (thisScore - star2Fill) / (star3Fill - star2Fill));
                    }

                    // A third-segment result between 0.902 and 1 is held at 0.902, so the image
                    // only shows full when the score reaches star3Fill. Example: thresholds 0.6
                    // and 1 with a score of 0.9 give 0.919, which is displayed as 0.902.
                    if (percent >= 1 || percent <= FILL_RATE_END_STAR3)
                        imageFillMeter.fillAmount = Mathf.Clamp01(percent);
                    else
                        imageFillMeter.fillAmount = FILL_RATE_END_STAR3;
                }

                // star1                
                if (m_fillAmount >= star1Fill && !star1.isActive)
                {
                    // Compares the unscaled value with the threshold, and skips any star that
                    // already reports active, so each pass activates a star at most once.
                    star1.Activate();
                    if (m_star1FillEffect != null)
                    {
                        // Stop, Clear and the time reset, all including child systems, make the
                        // burst start again from its first frame even if it was still playing.
                        m_star1FillEffect.Stop(true);
                        m_star1FillEffect.Clear(true);
                        m_star1FillEffect.time = 0;
                        m_star1FillEffect.Play(true);
                    }
                }

                // star2
                if (m_fillAmount >= star2Fill && !star2.isActive)
                {
                    star2.Activate();
                    if (m_star2FillEffect != null)
                    {
                        m_star2FillEffect.Stop(true);
                        m_star2FillEffect.Clear(true);
                        m_star2FillEffect.time = 0;
                        m_star2FillEffect.Play(true);
                    }
                }

                // star3
                if (m_fillAmount >= star3Fill && !star3.isActive)
                {
                    star3.Activate();
                    if (m_star3FillEffect != null)
                    {
                        m_star3FillEffect.Stop(true);
                        m_star3FillEffect.Clear(true);
                        m_star3FillEffect.time = 0;
                        m_star3FillEffect.Play(true);
                    }
                }
            }
        }

        private void SetPositionOnMeter(Transform t, float percent)
        {
            // Multiplying the normalized direction by the magnitude gives back the full vector, so
            // this is start + percent * (end - start). Example: 0.5 puts the marker at the
            // midpoint. The percent is not clamped, so values outside 0..1 place the marker beyond
            // the ends.
            t.position = startPosition.position + (percent) * ((endPosition.position - startPosition.position).normalized) * ((endPosition.position - startPosition.position).magnitude);
        }
    }
}
