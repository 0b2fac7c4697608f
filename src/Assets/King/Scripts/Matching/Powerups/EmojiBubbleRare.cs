/*
 * Emoji bubble variant that sets the rare placeholder art on every spawn.
 */
namespace QuameVio.Emoji
{
    public class EmojiBubbleRare : EmojiBubble
    {
        public override void OnSpawn()
        {
            SetArt(this.m_rarePlaceholderArt, this.artPlacement);
            base.OnSpawn();
        }
    }
}
