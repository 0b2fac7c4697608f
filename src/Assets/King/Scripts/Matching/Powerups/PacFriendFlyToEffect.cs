/*
 * Adds nothing to FlyToThenEffect beyond being its own component type.
 */
using QuameVio.Emoji;

namespace QuameVio.BubbleShooter
{
    public class PacFriendFlyToEffect : FlyToThenEffect
    {
    }
}
