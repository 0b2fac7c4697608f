/*
 * Tests board geometry and colour helpers in-process, without starting the player. One check
 * builds a Board and compares its neighbour ring with single direction steps for an even and an
 * odd row. The others check the colour mask bit tests and ColorRandomizer's weighted pick,
 * including how its once and each methods answer a complement request.
 */
using QuameVio.BubbleShooter;
using Xunit;

public class RulesTests
{
    // Each direction, one step from an even and an odd row, lands on the neighbour GetNeighborIndices lists for it.
    [Theory]
    [InlineData(4, 2)]
    [InlineData(4, 3)]
    public void NeighbourDirectionsMatchTheNeighbourRing(int col, int row)
    {
        // GetNeighborIndices writes into the array it is given, which is read back below, so the
        // array has one slot per hex neighbour and each slot is set before the call.
        var ring = new GridPosition[6];
        for (int i = 0; i < ring.Length; i++)
        {
            ring[i] = new GridPosition();
        }
        // GetNeighborIndices is called on a Board component added to a GameObject, while
        // GetNeighborIndex below is called on the type.
        new UnityEngine.GameObject("board").AddComponent<Board>().GetNeighborIndices(col, row, ring);
        // Slot i of ring must pair with order[i], so this list follows the ring's order, clockwise
        // from top-left.
        HexDirection[] order = { HexDirection.topLeft, HexDirection.topRight, HexDirection.right, HexDirection.bottomRight, HexDirection.bottomLeft, HexDirection.left };

        for (int i = 0; i < order.Length; i++)
        {
            GridPosition step = Board.GetNeighborIndex(col, row, order[i]);
            Assert.Equal((ring[i].col, ring[i].row), (step.col, step.row));
        }
    }

    [Fact]
    public void ColourMasksTellOneColourFromSeveral()
    {
        // A single flag passes IsPowerOfTwo, and a union of two flags fails it while
        // HasMultipleColors accepts it.
        Assert.True(BubbleColorMask.pink.IsPowerOfTwo());
        Assert.False((BubbleColorMask.pink | BubbleColorMask.blue).IsPowerOfTwo());
        Assert.True((BubbleColorMask.pink | BubbleColorMask.blue).HasMultipleColors());
        Assert.False(BubbleColorMask.none.HasColor());
        Assert.True((BubbleColorMask.red | BubbleColorMask.green).IsColor(BubbleColorMask.green));
    }

    // Weights pick the colour; "once" keeps it, its complement is another colour, and the complement of an "each" randomizer is refused.
    [Fact]
    public void RandomizerKeepsItsColourOnceAndRefusesComplementsForEach()
    {
        // Only the third and sixth weights are non-zero, and the test expects the pick to be green
        // or purple, with the complement being the other of the two.
        var once = new ColorRandomizer(RandomType.r1, RandomMethod.once, 0f, 0f, 5f, 0f, 0f, 1f);
        BubbleColorMask first = once.GetRandomColor();
        Assert.Contains(first, new[] { BubbleColorMask.green, BubbleColorMask.purple });
        Assert.Equal(first, once.GetRandomColor());
        BubbleColorMask complement = once.GetRandomComplementOnce();
        Assert.NotEqual(first, complement);
        Assert.Contains(complement, new[] { BubbleColorMask.green, BubbleColorMask.purple });

        // Only the first weight is non-zero, so the pick is expected to be blue. Asking an each
        // randomizer for its complement gives none.
        var each = new ColorRandomizer(RandomType.r2, RandomMethod.each, 1f, 0f, 0f, 0f, 0f, 0f);
        Assert.Equal(BubbleColorMask.blue, each.GetRandomColor());
        Assert.Equal(BubbleColorMask.none, each.GetRandomComplementOnce());
    }
}
