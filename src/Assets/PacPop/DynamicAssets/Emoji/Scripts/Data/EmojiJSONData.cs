/*
 * Holds the tuning data for reward boxes (per-outcome weights, reward ranges, per-slot weights and
 * the full list of emoji definitions) and draws random types and subtypes from it. CreateFromJSON
 * reads the table from a Resources text asset and falls back to GetDefaultData when nothing usable
 * loads. SaveToJSON writes a table back to the same Resources path inside the project folder. Each
 * roll method builds a weight list and a type list in the same order and hands both to
 * RandomTools, so the weight at index i belongs to the type at index i.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public struct EmojiJSONData
{
    /// <summary>
    /// Path relative to a Resources folder with no extension, as Resources.Load expects; SaveToJSON
    /// appends .json to write the same asset.
    /// </summary>
    private static readonly string EMOJI_DATA_FILE = "PlaceholderLevelData/EmojiData";
    public static readonly string FREE_EMOJI_STICKER = "Hi5OneSticker";

    //Common spawn weights
    public int CommonBoxNonCharacterEmojiChance;
    public int CommonBoxCharacterEmojiChance;
    public int CommonBoxGoldChance;

    //Common spawn rewards
    public int CommonBoxGoldRewardLow;
    public int CommonBoxGoldRewardHigh;

    //Rare spawn weights
    public int RareBoxNonCharacterEmojiChance;
    public int RareBoxCharacterEmojiChance;
    public int RareBoxGoldChance;
    public int RareBoxGemChance;
    public int RareBoxHeartChance;

    //Rare spawn rewards
    public int RareBoxGoldRewardLow;
    public int RareBoxGoldRewardHigh;

    public int RareBoxGemsRewardLow;
    public int RareBoxGemsRewardHigh;

    public int RareBoxHeartRewardLow;
    public int RareBoxHeartRewardHigh;


    //Character Spawn Weights
    public int[] CharacterCommonPositionWeights;
    /// <summary>
    /// One weight per emoji slot, paired by index with EmojiSlot_1 through EmojiSlot_11 in
    /// GetSubTypeForNonCharacterCommon.
    /// </summary>
    public int[] NonCharacterCommonPositionWeights;
    
    //Emoji Data
    public QuameVio.Emoji.EmojiBaseData[] EmojisData;

    //Functions
    public static EmojiJSONData CreateFromJSON()
    {
		// Starts from an all-default struct, so a missing asset leaves EmojisData null and
		// triggers the fallback below.
		EmojiJSONData data = new EmojiJSONData();

        TextAsset textAsset = Resources.Load<TextAsset>(EMOJI_DATA_FILE);
        if (textAsset != null)
        {
			// FromJson builds a whole new struct, so any field absent from the file comes back
			// with its type's default value rather than the one set in GetDefaultData.
			data = JsonUtility.FromJson<EmojiJSONData>(textAsset.text);
        }
		else
		{
			Debug.LogError("EmojiJSONData::CreateFromJSON() - Cannot load file from Resources - " + EMOJI_DATA_FILE);
		}
		
		// Only the emoji list is checked. A file that loads but has an empty or missing EmojisData
		// is discarded entirely and replaced with the built-in table.
		if ( data.EmojisData == null || data.EmojisData.Length < 1 )
		{
			Debug.LogError("EmojiJSONData::CreateFromJSON() - Has failed to setup correctly.  Using defaults.");
			data = GetDefaultData();
		}

		return data;
	}
	
    public static void SaveToJSON(EmojiJSONData data, bool revealInFinder)
    {
		// Builds an absolute path under the project's Assets folder, e.g.
		// Assets/PacPop/DynamicAssets/Resources/PlaceholderLevelData/EmojiData.json, which is the
		// file CreateFromJSON loads back by its extension-less name.
		string filePath = Application.dataPath + "/PacPop/DynamicAssets/Resources/" + EMOJI_DATA_FILE + ".json";
		string json = JsonUtility.ToJson(data);
		if (System.IO.File.Exists(filePath))
		{
			System.IO.File.Delete(filePath);
		}
		System.IO.File.WriteAllText(filePath, json);
    }

    //Data
    public static EmojiJSONData GetDefaultData()
    {
		// Built-in table used whenever the asset cannot be read. Ids 0 to 10 are common emoji
		// slots, 11 is a rare animated one, 12 to 16 are HiFive character poses, 17 is a rare
		// animated character, and 1000 to 1003 are currency and heart goodies.
		List<QuameVio.Emoji.EmojiBaseData> dataList = new List<QuameVio.Emoji.EmojiBaseData>();

        dataList.Add(QuameVio.Emoji.EmojiBaseData.GetInstance(0, "Cool", QuameVio.Emoji.EmojiTypeEnum.Common, QuameVio.Emoji.EmojiSubTypeEnum.EmojiSlot_1, "CoolInGame", "CoolSticker", QuameVio.Emoji.EmojiLocationEnum.Textopolis, false, 0, true));
		dataList.Add(QuameVio.Emoji.EmojiBaseData.GetInstance(1, "Grandma", QuameVio.Emoji.EmojiTypeEnum.Common, QuameVio.Emoji.EmojiSubTypeEnum.EmojiSlot_2, "GrandmaInGame", "GrandmaSticker", QuameVio.Emoji.EmojiLocationEnum.Textopolis, false, 0, true));
		dataList.Add(QuameVio.Emoji.EmojiBaseData.GetInstance(2, "Crier", QuameVio.Emoji.EmojiTypeEnum.Common, QuameVio.Emoji.EmojiSubTypeEnum.EmojiSlot_3, "CrierInGame", "CrierSticker", QuameVio.Emoji.EmojiLocationEnum.Textopolis, false, 0, true));
		dataList.Add(QuameVio.Emoji.EmojiBaseData.GetInstance(3, "Smiler", QuameVio.Emoji.EmojiTypeEnum.Common, QuameVio.Emoji.EmojiSubTypeEnum.EmojiSlot_4, "SmilerInGame", "SmilerSticker", QuameVio.Emoji.EmojiLocationEnum.Textopolis, false, 0, true));
		dataList.Add(QuameVio.Emoji.EmojiBaseData.GetInstance(4, "Princess", QuameVio.Emoji.EmojiTypeEnum.Common, QuameVio.Emoji.EmojiSubTypeEnum.EmojiSlot_5, "PrincessInGame", "PrincessSticker", QuameVio.Emoji.EmojiLocationEnum.Textopolis, false, 0, true));
		dataList.Add(QuameVio.Emoji.EmojiBaseData.GetInstance(5, "Devil", QuameVio.Emoji.EmojiTypeEnum.Common, QuameVio.Emoji.EmojiSubTypeEnum.EmojiSlot_6, "DevilInGame", "DevilSticker", QuameVio.Emoji.EmojiLocationEnum.Textopolis, false, 0, true));
		dataList.Add(QuameVio.Emoji.EmojiBaseData.GetInstance(6, "Angel", QuameVio.Emoji.EmojiTypeEnum.Common, QuameVio.Emoji.EmojiSubTypeEnum.EmojiSlot_7, "AngelInGame", "AngelSticker", QuameVio.Emoji.EmojiLocationEnum.Textopolis, false, 0, true));
		dataList.Add(QuameVio.Emoji.EmojiBaseData.GetInstance(7, "MrMeh", QuameVio.Emoji.EmojiTypeEnum.Common, QuameVio.Emoji.EmojiSubTypeEnum.EmojiSlot_8, "MrMehInGame", "MrMehSticker", QuameVio.Emoji.EmojiLocationEnum.Textopolis, false, 0, true));
		dataList.Add(QuameVio.Emoji.EmojiBaseData.GetInstance(8, "MaryMeh", QuameVio.Emoji.EmojiTypeEnum.Common, QuameVio.Emoji.EmojiSubTypeEnum.EmojiSlot_9, "MaryMehInGame", "MaryMehSticker", QuameVio.Emoji.EmojiLocationEnum.Textopolis, false, 0, true));
		dataList.Add(QuameVio.Emoji.EmojiBaseData.GetInstance(9, "PoopJr", QuameVio.Emoji.EmojiTypeEnum.Common, QuameVio.Emoji.EmojiSubTypeEnum.EmojiSlot_10, "PoopJrInGame", "PoopJrSticker", QuameVio.Emoji.EmojiLocationEnum.Textopolis, false, 0, true));
		dataList.Add(QuameVio.Emoji.EmojiBaseData.GetInstance(10, "Poop", QuameVio.Emoji.EmojiTypeEnum.Common, QuameVio.Emoji.EmojiSubTypeEnum.EmojiSlot_11, "PoopInGame", "PoopSticker", QuameVio.Emoji.EmojiLocationEnum.Textopolis, false, 0, true));

        // Animated entries are flagged true with a frame count of 2, unlike the static entries
        // above, which use 0.
        dataList.Add(QuameVio.Emoji.EmojiBaseData.GetInstance(11, "Flemenco", QuameVio.Emoji.EmojiTypeEnum.Rare,  QuameVio.Emoji.EmojiSubTypeEnum.EmojiSlot_12, "FlemencoInGame001", "FlemencoSticker001", QuameVio.Emoji.EmojiLocationEnum.Textopolis, true, 2, true));

        dataList.Add(QuameVio.Emoji.EmojiBaseData.GetInstance(12, "Hi5One", QuameVio.Emoji.EmojiTypeEnum.CharacterCommon,  QuameVio.Emoji.EmojiSubTypeEnum.CharacterPose_1, "Hi5OneInGame", "Hi5OneSticker", QuameVio.Emoji.EmojiLocationEnum.HiFive, false, 0, true));
        dataList.Add(QuameVio.Emoji.EmojiBaseData.GetInstance(13, "Hi5Smrik", QuameVio.Emoji.EmojiTypeEnum.CharacterCommon, QuameVio.Emoji.EmojiSubTypeEnum.CharacterPose_2, "Hi5SmrikInGame", "Hi5SmrikSticker", QuameVio.Emoji.EmojiLocationEnum.HiFive, false, 0, true));
        dataList.Add(QuameVio.Emoji.EmojiBaseData.GetInstance(14, "Hi5TongueInGame", QuameVio.Emoji.EmojiTypeEnum.CharacterCommon, QuameVio.Emoji.EmojiSubTypeEnum.CharacterPose_3, "Hi5TongueInGame", "Hi5TongueSticker", QuameVio.Emoji.EmojiLocationEnum.HiFive, false, 0, true));
        dataList.Add(QuameVio.Emoji.EmojiBaseData.GetInstance(15, "Hi5Two", QuameVio.Emoji.EmojiTypeEnum.CharacterCommon, QuameVio.Emoji.EmojiSubTypeEnum.CharacterPose_4, "Hi5TwoInGame", "Hi5TwoSticker", QuameVio.Emoji.EmojiLocationEnum.HiFive, false, 0, true));
        dataList.Add(QuameVio.Emoji.EmojiBaseData.GetInstance(16, "Hi5Three", QuameVio.Emoji.EmojiTypeEnum.CharacterCommon, QuameVio.Emoji.EmojiSubTypeEnum.CharacterPose_5, "Hi5ThreeInGame", "Hi5ThreeSticker", QuameVio.Emoji.EmojiLocationEnum.HiFive, false, 0, true));

		dataList.Add(QuameVio.Emoji.EmojiBaseData.GetInstance(17, "Hi5Candy", QuameVio.Emoji.EmojiTypeEnum.CharacterRare, QuameVio.Emoji.EmojiSubTypeEnum.CharacterPose_6, "Hi5Candy001InGame", "Hi5Candy001Sticker", QuameVio.Emoji.EmojiLocationEnum.HiFive, true, 2, true));

        // Goodie entries start at id 1000, well above the emoji ids, have no subtype and share the
        // DefaultSticker texture name.
        dataList.Add(QuameVio.Emoji.EmojiBaseData.GetInstance(1000, "MoneyGoodie", QuameVio.Emoji.EmojiTypeEnum.Small_Gold, QuameVio.Emoji.EmojiSubTypeEnum.None, "CoinGoodie", "DefaultSticker", QuameVio.Emoji.EmojiLocationEnum.Goodies, false, 0, true));
        dataList.Add(QuameVio.Emoji.EmojiBaseData.GetInstance(1001, "HeartGoodie", QuameVio.Emoji.EmojiTypeEnum.Heart, QuameVio.Emoji.EmojiSubTypeEnum.None, "HeartGoodie", "DefaultSticker", QuameVio.Emoji.EmojiLocationEnum.Goodies, false, 0, true));
        dataList.Add(QuameVio.Emoji.EmojiBaseData.GetInstance(1002, "GemGoodie", QuameVio.Emoji.EmojiTypeEnum.Small_Gem, QuameVio.Emoji.EmojiSubTypeEnum.None, "GemGoodie", "DefaultSticker", QuameVio.Emoji.EmojiLocationEnum.Goodies, false, 0, true));
        dataList.Add(QuameVio.Emoji.EmojiBaseData.GetInstance(1003, "MoneyBigGoodie", QuameVio.Emoji.EmojiTypeEnum.Large_Gold, QuameVio.Emoji.EmojiSubTypeEnum.None, "CoinBigGoodie", "DefaultSticker", QuameVio.Emoji.EmojiLocationEnum.Goodies, false, 0, true));




		
		EmojiJSONData json = new EmojiJSONData();
		json.EmojisData = dataList.ToArray();


        // The three common weights sum to 100: 60 for a non-character emoji, 25 for a character
        // emoji and 15 for gold.
        json.CommonBoxNonCharacterEmojiChance = 60;
        json.CommonBoxCharacterEmojiChance = 25;
        json.CommonBoxGoldChance = 15;

        json.CommonBoxGoldRewardLow = 2;
        json.CommonBoxGoldRewardHigh = 5;


        json.RareBoxNonCharacterEmojiChance = 60;
        json.RareBoxCharacterEmojiChance = 25;
        json.RareBoxGoldChance = 10;
        json.RareBoxGoldRewardLow = 20;
        json.RareBoxGoldRewardHigh = 50;

        json.RareBoxGemChance = 3;
        json.RareBoxGemsRewardLow = 1;
        json.RareBoxGemsRewardHigh = 3;

        json.RareBoxHeartChance = 2;
        json.RareBoxHeartRewardLow = 1;
        json.RareBoxHeartRewardHigh = 1;


        // Five pose weights of 10, 10, 20, 20 and 40, summing to 100, with CharacterPose_5
        // weighted most.
        List<int> characterWeights = new List<int>();
        characterWeights.Add(10);
        characterWeights.Add(10);
        characterWeights.Add(20);
        characterWeights.Add(20);
        characterWeights.Add(40);
		
        json.CharacterCommonPositionWeights = characterWeights.ToArray();

        // Eleven slot weights in groups of three: 3, 6 and 11, then 20 for the last two. 3×3 + 6×3
        // + 11×3 + 20×2 = 100, and later slots are weighted higher.
        List<int> nonCharacterWeights = new List<int>();
        nonCharacterWeights.Add(3);
        nonCharacterWeights.Add(3);
        nonCharacterWeights.Add(3);
        nonCharacterWeights.Add(6);
        nonCharacterWeights.Add(6);
        nonCharacterWeights.Add(6);
        nonCharacterWeights.Add(11);
        nonCharacterWeights.Add(11);
        nonCharacterWeights.Add(11);
        nonCharacterWeights.Add(20);
        nonCharacterWeights.Add(20);

        json.NonCharacterCommonPositionWeights = nonCharacterWeights.ToArray();

		return json;
	}

    /// <summary>
    /// Draws the outcome type for a common box. Each call builds fresh lists from the current field
    /// values, so weights changed after loading take effect on the next roll.
    /// </summary>
    public QuameVio.Emoji.EmojiTypeEnum GetTypeBasedOnCommonRandomRoll()
    {
        List<int> weights = new List<int>();
        weights.Add(CommonBoxNonCharacterEmojiChance);
        weights.Add(CommonBoxCharacterEmojiChance);
        weights.Add(CommonBoxGoldChance);

        List<QuameVio.Emoji.EmojiTypeEnum> types = new List<QuameVio.Emoji.EmojiTypeEnum>();
        types.Add(QuameVio.Emoji.EmojiTypeEnum.Common);
		types.Add(QuameVio.Emoji.EmojiTypeEnum.CharacterCommon);
		types.Add(QuameVio.Emoji.EmojiTypeEnum.Small_Gold);


        return RandomTools.GetItemBasedOnWeightType(weights, types);
    }

    /// <summary>
    /// Same pattern as the common roll, with five outcomes; gold here maps to Large_Gold rather
    /// than Small_Gold.
    /// </summary>
    public QuameVio.Emoji.EmojiTypeEnum GetTypeBasedOnRareRandomRoll()
    {
        List<int> weights = new List<int>();
        weights.Add(RareBoxNonCharacterEmojiChance);
        weights.Add(RareBoxCharacterEmojiChance);
        weights.Add(RareBoxGoldChance);
        weights.Add(RareBoxGemChance);
        weights.Add(RareBoxHeartChance);

        List<QuameVio.Emoji.EmojiTypeEnum> types = new List<QuameVio.Emoji.EmojiTypeEnum>();
        types.Add(QuameVio.Emoji.EmojiTypeEnum.Rare);
		types.Add(QuameVio.Emoji.EmojiTypeEnum.CharacterRare);
		types.Add(QuameVio.Emoji.EmojiTypeEnum.Large_Gold);
		types.Add(QuameVio.Emoji.EmojiTypeEnum.Small_Gem);
		types.Add(QuameVio.Emoji.EmojiTypeEnum.Heart);

        return RandomTools.GetItemBasedOnWeightType(weights, types);
    }
    
    /// <summary>
    /// Copies the stored array into a new list, so changes to that list leave
    /// CharacterCommonPositionWeights untouched. The List constructor throws if the array is null.
    /// </summary>
    public QuameVio.Emoji.EmojiSubTypeEnum GetSubTypeForCharacterCommon()
    {
        //weights
        List<int> weights = new List<int>(this.CharacterCommonPositionWeights);

        List<QuameVio.Emoji.EmojiSubTypeEnum> types = new List<QuameVio.Emoji.EmojiSubTypeEnum>();
        types.Add(QuameVio.Emoji.EmojiSubTypeEnum.CharacterPose_1);
        types.Add(QuameVio.Emoji.EmojiSubTypeEnum.CharacterPose_2);
        types.Add(QuameVio.Emoji.EmojiSubTypeEnum.CharacterPose_3);
        types.Add(QuameVio.Emoji.EmojiSubTypeEnum.CharacterPose_4);
        types.Add(QuameVio.Emoji.EmojiSubTypeEnum.CharacterPose_5);

        return RandomTools.GetItemBasedOnWeightType(weights, types);
    }

    /// <summary>
    /// Same pairing for the eleven non-character slots; the two lists have equal length only when
    /// NonCharacterCommonPositionWeights has eleven entries, as the default table does.
    /// </summary>
    public QuameVio.Emoji.EmojiSubTypeEnum GetSubTypeForNonCharacterCommon()
    {
        //weights
        List<int> weights = new List<int>(this.NonCharacterCommonPositionWeights);

        List<QuameVio.Emoji.EmojiSubTypeEnum> types = new List<QuameVio.Emoji.EmojiSubTypeEnum>();
        types.Add(QuameVio.Emoji.EmojiSubTypeEnum.EmojiSlot_1);
        types.Add(QuameVio.Emoji.EmojiSubTypeEnum.EmojiSlot_2);
        types.Add(QuameVio.Emoji.EmojiSubTypeEnum.EmojiSlot_3);
        types.Add(QuameVio.Emoji.EmojiSubTypeEnum.EmojiSlot_4);
        types.Add(QuameVio.Emoji.EmojiSubTypeEnum.EmojiSlot_5);
        types.Add(QuameVio.Emoji.EmojiSubTypeEnum.EmojiSlot_6);
        types.Add(QuameVio.Emoji.EmojiSubTypeEnum.EmojiSlot_7);
        types.Add(QuameVio.Emoji.EmojiSubTypeEnum.EmojiSlot_8);
        types.Add(QuameVio.Emoji.EmojiSubTypeEnum.EmojiSlot_9);
        types.Add(QuameVio.Emoji.EmojiSubTypeEnum.EmojiSlot_10);
        types.Add(QuameVio.Emoji.EmojiSubTypeEnum.EmojiSlot_11);


        return RandomTools.GetItemBasedOnWeightType(weights, types);
    }
}
