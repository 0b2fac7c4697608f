namespace QuameVio.BubbleShooter
{
    // Matches any colour: it takes the colour of a coloured bubble that lands next to it, so that bubble's match includes it.
    public class WildcardBubble : BaseBubble, IHandleBubbleTouchBeforeActivation
    {
        public virtual void OnBubbleTouchBeforeActivation(IBubble bubble)
        {
            if (isPoppable && !isScheduledToPop && bubble is ColoredBubbleBase && bubble.bubbleColorMask.IsPowerOfTwo())
            {
                bubbleColorMask = bubble.bubbleColorMask;
            }
        }
    }
}
