/*
 * When a mission's goal counts: any time, within one game, or during frenzy.
 */
namespace QuameVio.Emoji
{
    public enum TimeframeModifier
    {
        None,
        InOneGame,
        DuringFrenzy
    }
}
