/*
 * Three pattern modes; randomIndex is zero, so it is an unset field's default.
 */
namespace QuameVio.BubbleShooter
{
    public enum ChampionshipGhostPatternMode
    {
        randomIndex,
        looping,
        indexUntilBlocked
    }
}
