/*
 * Holds the weighted tables used to pick tilesets: group weights and pick counts for color, clump
 * and five solo tilesets, plus a list of tileset entries, each tagged with a type and its own
 * weight. The data is loaded from a JSON text asset in Resources with the same load, validate and
 * fall-back pattern as the character data, and can be written back to the Resources folder.
 * TilesetRandomData is the serialized element of that list.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

using Utils;

[Serializable]
public struct TilesetJSONData
{
	#region Fields

	static readonly string TILESET_DATA_FILE = "PlaceholderLevelData/Tilesets";

	public int NumberOfColorTilesetsPicked, ColorTilesetWeight;
	public int NumberOfClumpTilesetsPicked, ClumpTilesetWeight;

	public int OverallSoloTilesetWeight;
	public int NumberOfSoloOneTilesetsPicked, SoloOneTilesetWeight;
	public int NumberOfSoloTwoTilesetsPicked, SoloTwoTilesetWeight;
	public int NumberOfSoloThreeTilesetsPicked, SoloThreeTilesetWeight;
	public int NumberOfSoloFourTilesetsPicked, SoloFourTilesetWeight;
	public int NumberOfSoloFiveTilesetsPicked, SoloFiveTilesetWeight;

	public TilesetRandomData[] Tilesets;

	#endregion // Fields

	#region Methods

	/// <summary>
	/// Falls back to defaults when the asset is missing or parses with no Tilesets entries. The
	/// weight and count fields are not checked, so a file that omits them keeps zeros.
	/// </summary>
	public static TilesetJSONData CreateFromJSON ()
	{
		TilesetJSONData returnThis = new TilesetJSONData ();

		TextAsset DataJSONFile = Resources.Load<TextAsset> (TILESET_DATA_FILE);

		if (DataJSONFile != null)
		{
			returnThis = JsonUtility.FromJson<TilesetJSONData> (DataJSONFile.text);
		}
		else
		{
			Debug.LogError ("TilesetJSONData::CreateFromJSON() - Cannot load file from Resources - " + TILESET_DATA_FILE);
		}
		
		if (returnThis.Tilesets == null || returnThis.Tilesets.Length < 1)
		{
			Debug.LogError ("TilesetJSONData::CreateFromJSON() - Has failed to setup correctly.  Using defaults.");
			returnThis = GetDefaultData ();
		}

		return returnThis;
	}

	/// <summary>
	/// Replaces the .json file that CreateFromJSON loads, under Application.dataPath.
	/// </summary>
	public static void SaveToJSON (TilesetJSONData data, bool revealInFinder)
	{
		string dataAsPath = Application.dataPath + "/PacPop/DynamicAssets/Resources/" + TILESET_DATA_FILE + ".json";
		string dataAsJson = JsonUtility.ToJson (data);

		if (File.Exists(dataAsPath))
		{
			File.Delete(dataAsPath);
		}
		
		File.WriteAllText (dataAsPath, dataAsJson);
	}

	#endregion // Methods

	#region Default Data

	/// <summary>
	/// Default group weights are color 60, clump 25 and all solo 15, which add up to 100; the five
	/// solo weights 40, 25, 20, 10 and 5 also add up to 100. Every default entry has weight 1.
	/// </summary>
	public static TilesetJSONData GetDefaultData ()
	{
		List<TilesetRandomData> tilesetDatas = new List<TilesetRandomData> ();

		tilesetDatas.Add (TilesetRandomData.GetInstance (TilesetType.COLOR_BUBBLES, "Jones_tileset_color_solid", 1));
		tilesetDatas.Add (TilesetRandomData.GetInstance (TilesetType.COLOR_BUBBLES, "Jones_tileset_color_mixed", 1));

		tilesetDatas.Add (TilesetRandomData.GetInstance (TilesetType.CLUMP_POWERUP, "Jones_tileset_clump", 1));

		tilesetDatas.Add (TilesetRandomData.GetInstance (TilesetType.SOLO_ONE_POWERUP, "Jones_tileset_solo1", 1));
		tilesetDatas.Add (TilesetRandomData.GetInstance (TilesetType.SOLO_TWO_POWERUP, "Jones_tileset_solo2", 1));
		tilesetDatas.Add (TilesetRandomData.GetInstance (TilesetType.SOLO_THREE_POWERUP, "Jones_tileset_solo3", 1));
		tilesetDatas.Add (TilesetRandomData.GetInstance (TilesetType.SOLO_FOUR_POWERUP, "Jones_tileset_solo4", 1));
		tilesetDatas.Add (TilesetRandomData.GetInstance (TilesetType.SOLO_FIVE_POWERUP, "Jones_tileset_solo5", 1));

		// The variable is declared without new, so C# accepts the return only because every
		// instance field is assigned below. Any field added to the struct must also be set here,
		// or this will not compile.
		TilesetJSONData retTilesetData;
		retTilesetData.Tilesets = tilesetDatas.ToArray ();

		retTilesetData.NumberOfClumpTilesetsPicked = 1;
		retTilesetData.ClumpTilesetWeight = 25;

		retTilesetData.NumberOfColorTilesetsPicked = 2;
		retTilesetData.ColorTilesetWeight = 60;

		retTilesetData.OverallSoloTilesetWeight = 15;
		retTilesetData.NumberOfSoloOneTilesetsPicked = 1;
		retTilesetData.SoloOneTilesetWeight = 40;

		retTilesetData.NumberOfSoloTwoTilesetsPicked = 1;
		retTilesetData.SoloTwoTilesetWeight = 25;

		retTilesetData.NumberOfSoloThreeTilesetsPicked = 1;
		retTilesetData.SoloThreeTilesetWeight = 20;

		retTilesetData.NumberOfSoloFourTilesetsPicked = 1;
		retTilesetData.SoloFourTilesetWeight = 10;

		retTilesetData.NumberOfSoloFiveTilesetsPicked = 1;
		retTilesetData.SoloFiveTilesetWeight = 5;

		return retTilesetData;
	}

	#endregion // Default Data
}
[Serializable]
public struct TilesetRandomData
{
	public TilesetType Type;
	public string Tileset;

	public int Weight;

	public static TilesetRandomData GetInstance (TilesetType type, string tileset, int weight)
	{
		TilesetRandomData retVal = new TilesetRandomData ();

		retVal.Type = type;
		retVal.Tileset = tileset;
		retVal.Weight = weight;

		return retVal;
	}

	/// <summary>
	/// Returns a field-by-field copy; as a struct it is copied on assignment anyway, and the string
	/// reference is shared.
	/// </summary>
	public static TilesetRandomData GetClone (TilesetRandomData myClone)
	{
		return GetInstance (myClone.Type, myClone.Tileset, myClone.Weight);
	}
}
