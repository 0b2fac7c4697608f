/*
 * Holds the tuning tables for the three characters and the five locations. They are loaded from a
 * JSON text asset in Resources and can be written back as a .json file under the project's
 * Resources folder. CreateFromJSON parses the asset with JsonUtility and falls back to the
 * built-in tables from GetDefaultData when the asset is missing or its first HiFive table is
 * empty. Per-level tables hold one entry per character level and collection tables one entry per
 * pose index, so the shapes built in GetDefaultData are the ones callers index into.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

using Utils;

[Serializable]
public struct CharacterJSONData
{
	#region Fields

	/// <summary>
	/// Path relative to a Resources folder, without extension; SaveToJSON appends .json so that
	/// Resources.Load finds the written file again under this same path.
	/// </summary>
	static readonly string CHARATCER_DATA_FILE = "PlaceholderLevelData/CharacterData";

	/// <summary>
	/// Per-level tables are indexed directly by a character's saved level, so each needs an entry
	/// for every level from 0 up to the highest (five entries in the defaults).
	/// </summary>
	public int[] HiFiveFillRateByLevel;
	public int[] HiFiveSuperRadiusByLevel;
	/// <summary>
	/// Collection tables: the character level picks one of Tier1 to Tier5, and the pose index then
	/// picks the entry; the defaults hold six entries per tier.
	/// </summary>
	public int[] HiFiveCollectionRequirementsTier1;
	public int[] HiFiveCollectionRequirementsTier2;
	public int[] HiFiveCollectionRequirementsTier3;
	public int[] HiFiveCollectionRequirementsTier4;
	public int[] HiFiveCollectionRequirementsTier5;

	public int[] GeneFillRateByLevel;
	public int[] GeneSuperRadiusByLevel;
	public int[] GeneCollectionRequirementsTier1;
	public int[] GeneCollectionRequirementsTier2;
	public int[] GeneCollectionRequirementsTier3;
	public int[] GeneCollectionRequirementsTier4;
	public int[] GeneCollectionRequirementsTier5;

	public int[] JailBreakFillRateByLevel;
	public int[] JailBreakSuperRadiusByLevel;
	public int[] JailBreakCollectionRequirementsTier1;
	public int[] JailBreakCollectionRequirementsTier2;
	public int[] JailBreakCollectionRequirementsTier3;
	public int[] JailBreakCollectionRequirementsTier4;
	public int[] JailBreakCollectionRequirementsTier5;

	/// <summary>
	/// Per-location collection tables are indexed by pose index only, not by character level; the
	/// defaults hold twelve entries each.
	/// </summary>
	public int[] TextopolisCollectionRequirements;
	public int[] AnimalsCollectionRequirements;
	public int[] FoodCollectionRequirements;
	public int[] TechnologyCollectionRequirements;
	public int[] MusicCollectionRequirements;
	#endregion // Fields

	#region Methods

	/// <summary>
	/// Returns the parsed data when the asset loads, otherwise the defaults. JsonUtility leaves any
	/// field absent from the JSON at its default, so a missing array comes back null.
	/// </summary>
	public static CharacterJSONData CreateFromJSON ()
	{
		CharacterJSONData returnThis = new CharacterJSONData ();

		TextAsset DataJSONFile = Resources.Load<TextAsset> (CHARATCER_DATA_FILE);

		if (DataJSONFile != null)
		{
			returnThis = JsonUtility.FromJson<CharacterJSONData> (DataJSONFile.text);
		}
		else
		{
			Debug.LogError ("CharacterJSONData::CreateFromJSON() - Cannot load file from Resources - " + CHARATCER_DATA_FILE);
		}

		// Only this one array is checked. If it is null or empty, the whole struct is replaced by
		// defaults, which covers both a missing asset and a file without this field; every other
		// array is kept as parsed, with no length check.
		if (returnThis.HiFiveFillRateByLevel == null || returnThis.HiFiveFillRateByLevel.Length < 1)
		{
			Debug.LogError ("CharacterJSONData::CreateFromJSON() - Has failed to setup correctly.  Using defaults.");
			returnThis = GetDefaultData ();
		}
		
		return returnThis;
	}

	/// <summary>
	/// Serializes every public field with JsonUtility and replaces the file at the path
	/// CreateFromJSON reads, rooted at Application.dataPath. The target folder must already exist,
	/// because File.WriteAllText does not create directories.
	/// </summary>
	public static void SaveToJSON (CharacterJSONData data, bool revealInFinder)
	{
		string dataAsPath = Application.dataPath + "/PacPop/DynamicAssets/Resources/" + CHARATCER_DATA_FILE + ".json";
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
	/// Builds the fallback tables. One list is reused for every array: Clear empties it and ToArray
	/// copies its contents into a new array, so earlier arrays are untouched. Example: HiFive at
	/// level 2 gets fill rate 14 and super radius 4.
	/// </summary>
	public static CharacterJSONData GetDefaultData ()
	{
		List<int> tempData = new List<int>();
		CharacterJSONData defaultData = new CharacterJSONData ();

		tempData.Clear ();
		tempData.Add (18);
		tempData.Add (14);
		tempData.Add (14);
		tempData.Add (10);
		tempData.Add (10);
		defaultData.HiFiveFillRateByLevel = tempData.ToArray ();

		tempData.Clear ();
		tempData.Add (3);
		tempData.Add (3);
		tempData.Add (4);
		tempData.Add (4);
		tempData.Add (5);
		defaultData.HiFiveSuperRadiusByLevel = tempData.ToArray ();

		// Collection tier arrays have six entries, one per pose index; for example, pose index 0
		// needs 3, 10, 50, 100 and 250 across HiFive Tier1 to Tier5.
		tempData.Clear ();
		tempData.Add (3);
		tempData.Add (3);
		tempData.Add (5);
		tempData.Add (5);
		tempData.Add (10);
		tempData.Add (3);
		defaultData.HiFiveCollectionRequirementsTier1 = tempData.ToArray ();

		tempData.Clear ();
		tempData.Add (10);
		tempData.Add (10);
		tempData.Add (25);
		tempData.Add (25);
		tempData.Add (50);
		tempData.Add (10);
		defaultData.HiFiveCollectionRequirementsTier2 = tempData.ToArray ();

		tempData.Clear ();
		tempData.Add (50);
		tempData.Add (50);
		tempData.Add (100);
		tempData.Add (100);
		tempData.Add (200);
		tempData.Add (25);
		defaultData.HiFiveCollectionRequirementsTier3 = tempData.ToArray ();

		tempData.Clear ();
		tempData.Add (100);
		tempData.Add (100);
		tempData.Add (250);
		tempData.Add (250);
		tempData.Add (500);
		tempData.Add (50);
		defaultData.HiFiveCollectionRequirementsTier4 = tempData.ToArray ();

		tempData.Clear ();
		tempData.Add (250);
		tempData.Add (250);
		tempData.Add (500);
		tempData.Add (500);
		tempData.Add (1000);
		tempData.Add (100);
		defaultData.HiFiveCollectionRequirementsTier5 = tempData.ToArray ();

		// The Gene and JailBreak per-level tables repeat the HiFive values; only their collection
		// tiers differ.
		tempData.Clear ();
		tempData.Add (18);
		tempData.Add (14);
		tempData.Add (14);
		tempData.Add (10);
		tempData.Add (10);
		defaultData.GeneFillRateByLevel = tempData.ToArray ();		
		
		tempData.Clear ();
		tempData.Add (3);
		tempData.Add (3);
		tempData.Add (4);
		tempData.Add (4);
		tempData.Add (5);
		defaultData.GeneSuperRadiusByLevel = tempData.ToArray ();
		
		tempData.Clear ();
		tempData.Add (5);
		tempData.Add (5);
		tempData.Add (10);
		tempData.Add (10);
		tempData.Add (25);
		tempData.Add (10);
		defaultData.GeneCollectionRequirementsTier1 = tempData.ToArray ();
		
		tempData.Clear ();
		tempData.Add (25);
		tempData.Add (25);
		tempData.Add (50);
		tempData.Add (50);
		tempData.Add (100);
		tempData.Add (25);
		defaultData.GeneCollectionRequirementsTier2 = tempData.ToArray ();
		
		tempData.Clear ();
		tempData.Add (100);
		tempData.Add (100);
		tempData.Add (250);
		tempData.Add (250);
		tempData.Add (500);
		tempData.Add (50);
		defaultData.GeneCollectionRequirementsTier3 = tempData.ToArray ();
		
		tempData.Clear ();
		tempData.Add (250);
		tempData.Add (250);
		tempData.Add (500);
		tempData.Add (500);
		tempData.Add (1000);
		tempData.Add (100);
		defaultData.GeneCollectionRequirementsTier4 = tempData.ToArray ();
		
		tempData.Clear ();
		tempData.Add (1000);
		tempData.Add (1000);
		tempData.Add (1000);
		tempData.Add (1000);
		tempData.Add (2000);
		tempData.Add (250);
		defaultData.GeneCollectionRequirementsTier5 = tempData.ToArray ();

		tempData.Clear ();
		tempData.Add (18);
		tempData.Add (14);
		tempData.Add (14);
		tempData.Add (10);
		tempData.Add (10);
		defaultData.JailBreakFillRateByLevel = tempData.ToArray ();

		tempData.Clear ();
		tempData.Add (3);
		tempData.Add (3);
		tempData.Add (4);
		tempData.Add (4);
		tempData.Add (5);
		defaultData.JailBreakSuperRadiusByLevel = tempData.ToArray ();
		
		tempData.Clear ();
		tempData.Add (10);
		tempData.Add (10);
		tempData.Add (20);
		tempData.Add (25);
		tempData.Add (50);
		tempData.Add (25);
		defaultData.JailBreakCollectionRequirementsTier1 = tempData.ToArray ();
		
		tempData.Clear ();
		tempData.Add (50);
		tempData.Add (50);
		tempData.Add (100);
		tempData.Add (100);
		tempData.Add (250);
		tempData.Add (50);
		defaultData.JailBreakCollectionRequirementsTier2 = tempData.ToArray ();
		
		tempData.Clear ();
		tempData.Add (250);
		tempData.Add (250);
		tempData.Add (500);
		tempData.Add (500);
		tempData.Add (1000);
		tempData.Add (100);
		defaultData.JailBreakCollectionRequirementsTier3 = tempData.ToArray ();
		
		tempData.Clear ();
		tempData.Add (500);
		tempData.Add (500);
		tempData.Add (1000);
		tempData.Add (1000);
		tempData.Add (2000);
		tempData.Add (250);
		defaultData.JailBreakCollectionRequirementsTier4 = tempData.ToArray ();
		
		tempData.Clear ();
		tempData.Add (1000);
		tempData.Add (1000);
		tempData.Add (2000);
		tempData.Add (2000);
		tempData.Add (3000);
		tempData.Add (500);
		defaultData.JailBreakCollectionRequirementsTier5 = tempData.ToArray ();

		// Location tables have twelve entries, so pose indices up to 11 are valid here, twice as
		// many as the character tiers hold. Example: Food at pose index 3 needs 10.
		tempData.Clear ();
		tempData.Add (1);
		tempData.Add (1);
		tempData.Add (1);
		tempData.Add (2);
		tempData.Add (2);
		tempData.Add (2);
		tempData.Add (3);
		tempData.Add (3);
		tempData.Add (3);
		tempData.Add (5);
		tempData.Add (5);
		tempData.Add (1);
		defaultData.TextopolisCollectionRequirements = tempData.ToArray ();

		tempData.Clear ();
		tempData.Add (3);
		tempData.Add (3);
		tempData.Add (3);
		tempData.Add (5);
		tempData.Add (5);
		tempData.Add (5);
		tempData.Add (10);
		tempData.Add (10);
		tempData.Add (10);
		tempData.Add (20);
		tempData.Add (20);
		tempData.Add (5);
		defaultData.AnimalsCollectionRequirements = tempData.ToArray ();
		
		tempData.Clear ();
		tempData.Add (5);
		tempData.Add (5);
		tempData.Add (5);
		tempData.Add (10);
		tempData.Add (10);
		tempData.Add (10);
		tempData.Add (20);
		tempData.Add (20);
		tempData.Add (20);
		tempData.Add (50);
		tempData.Add (50);
		tempData.Add (10);
		defaultData.FoodCollectionRequirements = tempData.ToArray ();
		
		tempData.Clear ();
		tempData.Add (10);
		tempData.Add (10);
		tempData.Add (10);
		tempData.Add (20);
		tempData.Add (20);
		tempData.Add (20);
		tempData.Add (50);
		tempData.Add (50);
		tempData.Add (50);
		tempData.Add (100);
		tempData.Add (100);
		tempData.Add (20);
		defaultData.TechnologyCollectionRequirements = tempData.ToArray ();
		
		tempData.Clear ();
		tempData.Add (20);
		tempData.Add (20);
		tempData.Add (20);
		tempData.Add (50);
		tempData.Add (50);
		tempData.Add (50);
		tempData.Add (100);
		tempData.Add (100);
		tempData.Add (100);
		tempData.Add (200);
		tempData.Add (200);
		tempData.Add (50);
		defaultData.MusicCollectionRequirements = tempData.ToArray ();

		return defaultData;
	}

	#endregion // Default Data
}
