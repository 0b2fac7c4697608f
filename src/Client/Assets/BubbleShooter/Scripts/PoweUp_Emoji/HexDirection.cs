/*
 * The six neighbour directions of a hex cell, listed clockwise from top left.
 */
namespace QuameVio.BubbleShooter
{
    public enum HexDirection
    {
        topLeft,
        topRight,
        right,
        bottomRight,
        bottomLeft,
        left
    }
}
