/*
 * Marker interface for power-ups; it declares no members.
 */
namespace QuameVio.BubbleShooter
{
    public interface IPowerUp
    {
    }
}
