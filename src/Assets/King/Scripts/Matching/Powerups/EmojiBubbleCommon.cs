/*
 * Emoji bubble variant that sets the common placeholder art on every spawn.
 */
namespace QuameVio.Emoji
{
    public class EmojiBubbleCommon : EmojiBubble
    {
        public override void OnSpawn()
        {
            SetArt(this.m_commonPlaceholderArt, this.artPlacement);
            base.OnSpawn();
        }
    }
}
