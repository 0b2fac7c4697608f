/*
 * Banner popup that previews which special pellets and boosters are active before play. Init sets
 * one animator bool for each enabled feature, plus a count of enabled features. The outro clears
 * all of them so the next showing starts from a blank animator state. The plus-ten booster also
 * plays its sound from a short delayed coroutine.
 */
using QuameVio.BubbleShooter;
using UnityEngine;
using System.Collections;
namespace QuameVio.Emoji
{
    public class PreSuperBannerPopup : AnimatorPopup
    {

        [SerializeField]
        Animator m_supersAnimator;

        [SerializeField]
        AudioClip m_plusTenSfx;

        public void Init(bool superPelletEnabled, bool rainbowPelletEnabled, bool obstaclePelletEnabled, bool plusTenBoosterEnabled)
        {
            // Counts enabled features for the Number parameter; for example, super and plus-ten
            // enabled gives Number 2, while nothing enabled leaves Number as it was.
            int animationNumber = 0;
            if (superPelletEnabled)
            {
                m_supersAnimator.SetBool("Super", true);
                ++animationNumber;
            }
            if (rainbowPelletEnabled)
            {
                m_supersAnimator.SetBool("Rainbow", true);
                ++animationNumber;
            }
            if (obstaclePelletEnabled)
            {
                m_supersAnimator.SetBool("Swap", true);
                ++animationNumber;
            }
            if (plusTenBoosterEnabled)
            {
                StartCoroutine(PlaySoundAfterDelay());
                m_supersAnimator.SetBool("PlusTen", true);
                ++animationNumber;
            }
            if (animationNumber > 0)
            {
                m_supersAnimator.SetInteger("Number", animationNumber);
            }

        }

        IEnumerator PlaySoundAfterDelay()
        {
            // Waits 0.6 seconds of scaled game time before playing the plus-ten sound.
            yield return new WaitForSeconds(0.6f);
            AudioManager.instance.PlaySoundEffect(m_plusTenSfx);
        }

        protected override void OnOutroStart()
        {
            base.OnOutroStart();

            m_supersAnimator.SetBool("Super", false);
            m_supersAnimator.SetBool("Rainbow", false);
            m_supersAnimator.SetBool("Swap", false);
            m_supersAnimator.SetBool("PlusTen", false);
            m_supersAnimator.SetInteger("Number", 0);
        }
    }
}
