/*
 * A grid cell's column and row, both settable.
 */
namespace QuameVio.BubbleShooter
{
    public interface IGridCell
    {
        int col { get; set; }
        int row { get; set; }
    }
}
