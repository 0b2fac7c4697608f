/*
 * A UI text element holding an integer set through amount.
 */
namespace QuameVio.BubbleShooter
{
    public interface IUITextInteger
    {
        int amount { get; set; }
    }
}
