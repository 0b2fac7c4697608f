/*
 * Four direction values; doNothing is zero, so it is the default of an unset field.
 */
namespace QuameVio.BubbleShooter
{
    public enum ChampionshipGhostDirections
    {
        doNothing,
        downLeft,
        downRight,
        downTwo
    }
}
