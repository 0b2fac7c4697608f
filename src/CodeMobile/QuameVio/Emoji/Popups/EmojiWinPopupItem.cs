/*
 * Shows one emoji row in a win popup, with a count label and art. After a chosen delay it switches
 * its animator to active and plays its sound if one is assigned.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace QuameVio.Emoji
{
    public class EmojiWinPopupItem : MonoBehaviour
    {
        [SerializeField]
        private Animator m_emojiAnimator;
        [SerializeField]
        private Text m_emojiSavedCountText;
        [SerializeField]
        private EmojiSpriteObject m_emojiSavedSprite;

        [SerializeField] private AudioClip sfx;


        public void StartAnimation(float delay)
        {
            StartCoroutine(StartAfter(delay));
        }

        private IEnumerator StartAfter(float delay)
        {
            yield return new WaitForSeconds(delay);
            m_emojiAnimator.SetBool("Active", true);
            // The sound is optional; an unassigned clip is skipped.
            if (sfx)
            {
                AudioManager.instance.PlaySoundEffect(sfx);
            }



        }

        public void SetCount(int count)
        {
            // A count of zero or less shows no label; otherwise 3, for example, shows "x3".
            if (count > 0)
            {
                m_emojiSavedCountText.text = "x" + count.ToString();
            }
            else
            {
                m_emojiSavedCountText.text = string.Empty;
            }
        }

        public void SetEmojiArt(EmojiBaseData thisEmoji)
        {
            m_emojiSavedSprite.Init(thisEmoji);
        }
    }
}
