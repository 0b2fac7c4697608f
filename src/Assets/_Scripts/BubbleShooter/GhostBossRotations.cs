/*
 * Rotation modes for the ghost boss: disabled, or random once.
 */
namespace QuameVio.Emoji
{
    public enum GhostBossRotations
    {
        Disabled,
        Random_Once
    }
}
