/*
 * Enumerates five game types; Default is zero, the value an unset field takes.
 */
namespace QuameVio.Emoji
{
    public enum GameType
    {
        Default,
        Rescue,
        Championship,
        Ghost_Attack,
        Challenge_Mode
    }
}
