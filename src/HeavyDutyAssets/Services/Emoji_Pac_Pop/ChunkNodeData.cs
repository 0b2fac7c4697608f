/*
 * Serializable node entry holding a name, a bubble type and a weight; GetInstance builds one with
 * all three set.
 */
using System;

[Serializable]
public struct ChunkNodeData
{
    public string Name;
    public int BubbleType;
    public int Weight;

    public static ChunkNodeData GetInstance(string name, int bubbleType, int weight)
    {
        ChunkNodeData returnValue = new ChunkNodeData();
        returnValue.Name = name;
        returnValue.BubbleType = bubbleType;
        returnValue.Weight = weight;
        return returnValue;
    }
}
