/*
 * Poolable bubble art that holds a sprite renderer for an emoji image.
 */
using UnityEngine;

public class EmojiBubbleArt : QuameVio.BubbleShooter.BubbleArtPoolable
{
    [SerializeField]
    private SpriteRenderer m_emojiImage;

    public void SetEmojiArt(QuameVio.Emoji.EmojiBaseData thisEmoji)
    {
    }
}
