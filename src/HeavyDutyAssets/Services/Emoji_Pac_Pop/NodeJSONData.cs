/*
 * Defines the serializable solo and clump node records that drive the goodie-box and clump rolls.
 * They are loaded from a Resources text asset with JsonUtility and can be written back as JSON;
 * built-in defaults are used when loading does not yield both arrays.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// One weighted solo outcome; for PowerUp entries, Misc1 holds the bubble type that a solo box
/// becomes.
/// </summary>
[Serializable]
public struct SoloNodeData
{
    public string Name;
    public SoloNodeType SoloNodeType;
    public int Misc1;
    public int Weight;

    public static SoloNodeData GetInstance( string name, SoloNodeType soloNodeType, int misc1, int weight )
    {
        SoloNodeData returnValue    = new SoloNodeData();
        returnValue.Name            = name;
        returnValue.SoloNodeType    = soloNodeType;
        returnValue.Misc1           = misc1;
        returnValue.Weight          = weight;
        return returnValue;
    }
    /// <summary>
    /// Builds a new record with the same four field values.
    /// </summary>
    public static SoloNodeData GetClone( SoloNodeData myClone )
    {
        return GetInstance( myClone.Name, myClone.SoloNodeType, myClone.Misc1, myClone.Weight );
    }
}


[Serializable]
public struct NodeJSONData
{
    /// <summary>
    /// Resources path without an extension, as Resources.Load expects; SaveToJSON appends .json to
    /// it.
    /// </summary>
    public static readonly string NODE_DATA_FILE = "PlaceholderLevelData/NodeData";

    public ChunkNodeData[] ClumpNodeData;
    public SoloNodeData[] SoloNodeInfo;

    public static NodeJSONData CreateFromJSON()
    {
        NodeJSONData returnValue    = new NodeJSONData();

        TextAsset jsonFile      = Resources.Load<TextAsset>(NODE_DATA_FILE);

        if (jsonFile != null)
        {
            returnValue = JsonUtility.FromJson<NodeJSONData>(jsonFile.text);
        }
        else
        {
            Debug.LogError(typeof(NodeJSONData) + "::CreateFromJSON() - Cannot load file from Resources - " + NODE_DATA_FILE);
        }

        // If either array is missing or empty, the whole result is replaced by defaults,
        // discarding the other array even if it loaded.
        if( (returnValue.ClumpNodeData == null) || (returnValue.ClumpNodeData.Length < 1) ||
            (returnValue.SoloNodeInfo == null) || (returnValue.SoloNodeInfo.Length < 1) )
        {
            Debug.LogError(typeof(NodeJSONData) + "::CreateFromJSON() - Has failed to setup correctly.  Using defaults.");
            returnValue = GetDefaultData();
        }

        return returnValue;
    }

    /// <summary>
    /// Builds the file path from Application.dataPath plus the resource path, deletes any existing
    /// file, then writes the new JSON.
    /// </summary>
    public static void SaveToJSON(NodeJSONData data)
    {
        string path = Application.dataPath + "/PacPop/DynamicAssets/Resources/" + NODE_DATA_FILE + ".json";

        string json_data = JsonUtility.ToJson(data);

        //
        // delete and create file
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        File.WriteAllText (path, json_data);
    }

    public static NodeJSONData GetDefaultData()
    {
        ChunkNodeData[] chunkNodeData   = new ChunkNodeData[]
        {
            ChunkNodeData.GetInstance("Bomb",	79, 1)
        };
        // Three solo outcomes; the power-up entry turns a solo box into bubble type 10.
        SoloNodeData[] soloNodeInfo = new SoloNodeData[]
        {
            SoloNodeData.GetInstance("common emoji", SoloNodeType.Normal_Goodie_Box, 0, 19),
            SoloNodeData.GetInstance("rare emoji", SoloNodeType.Rare_Goodie_Box, 0, 11),
            SoloNodeData.GetInstance("time powerup", SoloNodeType.PowerUp, 10, 110)
        };

        return new NodeJSONData
        {
            ClumpNodeData   = chunkNodeData,
            SoloNodeInfo    = soloNodeInfo
        };
    }
}
