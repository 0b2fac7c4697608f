/*
 * A FlyToThenEffect that can also show emoji art on a sprite; SetEmojiArt does nothing when no
 * sprite is assigned.
 */
using UnityEngine;

namespace QuameVio.Emoji
{
    public class EmojiFlyToEffect : FlyToThenEffect
    {
        [SerializeField]
        private EmojiSpriteObject m_emojiSprite;

        public void SetEmojiArt(EmojiBaseData emojiData, bool animated)
        {
            if (m_emojiSprite != null)
            {
                m_emojiSprite.AnimationDisabled = !animated;
                m_emojiSprite.Init(emojiData);
            }
        }
    }
}
