/// <summary>
/// One bubble of a chunk: its type, its JSON data string, and its column and row. The copy
/// constructor duplicates all four values, and after construction only the type can change.
/// </summary>
public class ChunkDataBubble
{
    public int BubbleType { get; private set; }
    public string BubbleData { get; private set; }
    public int Col { get; private set; }
    public int Row { get; private set; }

    public ChunkDataBubble(int bubbleType, string bubbleData, int col, int row)
    {
        BubbleType = bubbleType;
        BubbleData = bubbleData;
        Col = col;
        Row = row;
    }

    public ChunkDataBubble(ChunkDataBubble myClone) : this(myClone.BubbleType, myClone.BubbleData, myClone.Col, myClone.Row)
    {
    }

    public void ChangeBubbleType(int bubbleType)
    {
        BubbleType = bubbleType;
    }
}
