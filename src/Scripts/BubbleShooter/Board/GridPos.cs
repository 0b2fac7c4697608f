/// <summary>
/// A mutable column/row pair; the default constructor yields (-1, -1), and being a class lets
/// neighbour lookups write into caller-owned objects.
/// </summary>
public class GridPosition
{
    public int col;
    public int row;

    public GridPosition() 
    {
        col = -1;
        row = -1;
    }

    public GridPosition(GridPosition other)
    {
        col = other.col;
        row = other.row;
    }

    public GridPosition(int col, int row)
    {
        this.col = col;
        this.row = row;
    }

    public override string ToString()
    {
        return string.Format("Col: {0} Row: {1}", col, row);
    }
}
