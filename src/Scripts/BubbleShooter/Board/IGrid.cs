/*
 * Generic grid interface that declares no members.
 */
namespace QuameVio.BubbleShooter
{
    public interface IGrid<T>
    {
    }
}
