/*
 * Loads one tileset level from resources and files each bubble into a chunk picked by its row band
 * and column band. The bubble is stored with coordinates relative to that chunk's corner.
 * Middle-band chunks go into one list, while left-band and right-band chunks share the side list.
 * The random getters pick evenly from a list and return null when it is empty.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using QuameVio.BubbleShooter;
using QuameVio.Emoji;
using UnityEngine;

/// <summary>
/// A tileset level cut into chunks of CHUNK_ROWS rows: columns 0-3 and 7-10 are side chunks, columns 4-6 middle chunks.
/// </summary>
public class ChunkRandomData
{
    private const int CHUNK_ROWS = 4;
    private const int MIDDLE_START = 4;
    private const int RIGHT_START = 7;

    private readonly List<ChunkData> m_sideChunks = new List<ChunkData>();
    private readonly List<ChunkData> m_middleChunks = new List<ChunkData>();

    public int Weight { get; private set; }

    public ChunkRandomData(TilesetRandomData tileset)
    {
        Weight = tileset.Weight;
        PacPopLevelData level = LocalLevelLoader.LoadFromResources<PacPopLevelData>(tileset.Tileset, PacPopLevelData.resourcesLoadPath);
        if (level == null || level.bubbles == null)
        {
            Debug.LogError("ChunkRandomData - Cannot load tileset " + tileset.Tileset);
            // On failure both lists stay empty, so the getters return null.
            return;
        }

        Dictionary<int, ChunkData> chunks = new Dictionary<int, ChunkData>();
        for (int i = 0; i < level.bubbles.Count; i++)
        {
            JObject data = JObject.Parse(level.bubbles[i].bubbleData);
            int col = (int)data["col"];
            int row = (int)data["row"];
            // Column bands: 0-3 start at 0, 4-6 start at 4, and 7 and up start at 7; column 8
            // gives 7.
            int startCol = col < MIDDLE_START ? 0 : (col < RIGHT_START ? MIDDLE_START : RIGHT_START);
            // Each row band gets 16 key slots and startCol is at most 7, so different band pairs
            // never share a key: row 5, column 8 is band 1, which gives key 16 + 7 = 23.
            int key = (row / CHUNK_ROWS) * 16 + startCol;
            ChunkData chunk;
            if (!chunks.TryGetValue(key, out chunk))
            {
                chunk = new ChunkData();
                chunks.Add(key, chunk);
                (startCol == MIDDLE_START ? m_middleChunks : m_sideChunks).Add(chunk);
            }
            // Relative to the chunk's corner, that bubble becomes column 1, row 1.
            chunk.AddBubble(new ChunkDataBubble(level.bubbles[i].bubbleType, level.bubbles[i].bubbleData, col - startCol, row % CHUNK_ROWS));
        }
    }

    public ChunkData GetRandomSideChunk()
    {
        return GetRandomChunk(m_sideChunks);
    }

    public ChunkData GetRandomMiddleChunk()
    {
        return GetRandomChunk(m_middleChunks);
    }

    private static ChunkData GetRandomChunk(List<ChunkData> chunks)
    {
        // Random.Range with ints excludes the maximum, so every index it returns is valid.
        return chunks.Count > 0 ? chunks[Random.Range(0, chunks.Count)] : null;
    }
}
