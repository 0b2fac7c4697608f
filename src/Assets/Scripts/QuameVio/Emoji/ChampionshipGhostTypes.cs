/*
 * Championship ghost kinds, with NONE as the zero value.
 */
namespace QuameVio.Emoji
{
    public enum ChampionshipGhostTypes
    {
        NONE,
        pinky,
        blinky,
        inky,
        clyde
    }
}
