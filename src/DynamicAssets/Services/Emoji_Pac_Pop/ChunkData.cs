using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuameVio.BubbleShooter;

/// <summary>
/// One piece of a tileset level: bubbles with columns and rows relative to the chunk's corner,
/// coloured with the tileset colours red, blue, green, yellow (the default TilesetColorTable).
/// </summary>
public class ChunkData
{
    private const int BOARD_COLUMNS = 11; // odd rows hold one cell less
    private readonly List<ChunkDataBubble> m_bubbles = new List<ChunkDataBubble>();

    public void AddBubble(ChunkDataBubble bubble)
    {
        m_bubbles.Add(bubble);
    }

    public List<ChunkDataBubble> GetBubblesAdjustedToNewPointAndColor(int col, int row, TilesetColorTable colorTable)
    {
        TilesetColorTable tilesetColors = new TilesetColorTable();
        List<ChunkDataBubble> bubbles = new List<ChunkDataBubble>();
        for (int i = 0; i < m_bubbles.Count; i++)
        {
            int newCol = m_bubbles[i].Col + col;
            int newRow = m_bubbles[i].Row + row;
            if (newCol >= BOARD_COLUMNS - newRow % 2)
            {
                continue;
            }
            JObject data = JObject.Parse(m_bubbles[i].BubbleData);
            data["col"] = newCol;
            data["row"] = newRow;
            if (data["colorMask"] != null)
            {
                BubbleColorMask color = (BubbleColorMask)(int)data["colorMask"];
                if (color == tilesetColors.R1_Color) color = colorTable.R1_Color;
                else if (color == tilesetColors.R2_Color) color = colorTable.R2_Color;
                else if (color == tilesetColors.R3_Color) color = colorTable.R3_Color;
                else if (color == tilesetColors.R4_Color) color = colorTable.R4_Color;
                data["colorMask"] = (int)color;
            }
            bubbles.Add(new ChunkDataBubble(m_bubbles[i].BubbleType, data.ToString(Formatting.None), newCol, newRow));
        }
        return bubbles;
    }
}
