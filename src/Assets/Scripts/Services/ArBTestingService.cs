/*
 * Keeps a set of tunable game values in PlayerPrefs, each under the key string that GetID gives
 * it: the level cap, round extensions, hearts, coin, gem, mission and booster prices, and powerup
 * weights. Callers read them through GetInt, GetFloat or GetString. If a key has never been
 * stored, SetDefault first writes a hard-coded value, so a fresh install still gets numbers. When
 * a remote update arrives, OnSwerveUpdated reads most values from GameConstants under the same key
 * strings, clamps them to fixed ranges, overwrites the stored copies and then passes the gem SKUs
 * to PurchaseService. Stored values persist, so once a key is written its default is never used
 * again.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Text;
using QuameVio.Purchasing;

public static class ArBTestingService
{
	/// <summary>
	/// Each member names one stored value: GetID turns it into the PlayerPrefs key and SetDefault
	/// gives its first-run value. A new member needs a case in GetID and, unless it should read as
	/// 0, one in SetDefault; it needs a line in OnSwerveUpdated if remote updates should reach it.
	/// </summary>
	public enum DataPoint
	{
		//Level
		LevelCap,

		//Token
		RoundExtendTime,
		RoundExtendCost,
		/// <summary>
		/// RoundExtendThreshold is the only member written with SetFloat, in both SetDefault and
		/// OnSwerveUpdated, so it is read with GetFloat.
		/// </summary>
		RoundExtendThreshold,

		//Heart
		HeartRegenTime,
		HeartStartingQuantity,
		HeartPackCost,
		HeartLimitShortcutCost,
		HeartLimitIncrease1Cost,
		HeartLimitIncrease2Cost,
		HeartLimitIncrease3Cost,

		//Coin
		CoinPack1Cost,
		CoinPack2Cost,
		CoinPack3Cost,
		CoinPack4Cost,
		CoinPack1Amount,
		CoinPack2Amount,
		CoinPack3Amount,
		CoinPack4Amount,

		//Gem
		GemPack1Sku,
		/// <summary>
		/// The SKU members hold strings, so they are read with GetString. After an update, these
		/// are the product IDs passed to PurchaseService.
		/// </summary>
		GemPack2Sku,
		GemPack3Sku,
		GemPack4Sku,
		GemPack5Sku,
		GemPack6Sku,

		GemPack1Amount,
		GemPack2Amount,
		GemPack3Amount,
		GemPack4Amount,
		GemPack5Amount,
		GemPack6Amount,

		//Mission
		MissionSwapCost,

		//Booster
		BoosterCostBonusScore,
		BoosterCostDoubleBoxes,
		BoosterCostExtraTime,
		BoosterCostRainbowQueue,
		BoosterCostSuperFill,

		BoosterAmountExtraTime,
		BoosterAmountRainbowQueue,

		//Fb
		FacebookIncentReward,

		//Powerup
		PopwerUpBomb,
		/// <summary>
		/// The powerup members store weights. Their GetID keys are the same plain names that
		/// GetInt(string) switches on, so the two switches must be kept in step.
		/// </summary>
		PopwerUpCopy,
		PopwerUpAlarm,
		PopwerUpFirework,
		PopwerUpSpeaker,
		PopwerUpHydrant,
		PopwerUpBalloon,
		PopwerUpRocket,
		PopwerUpRareEmoji,
		PopwerUpCommonEmoji
	}

    static Dictionary<string, int> targetNameToId;
    public static bool isUpdated = false;

    /// <summary>
    /// Looks up a powerup weight by the same name that GetID uses as its key. For example, "Rocket"
    /// maps to PopwerUpRocket and returns its stored weight, which is 10 before any update.
    /// </summary>
    public static int GetInt(string targetName)
    {
        // Any name the switch does not match keeps this starting value. So an unknown name, or
        // "rocket" in lower case, returns the Bomb weight instead of throwing.
        DataPoint dp = DataPoint.PopwerUpBomb;

        switch(targetName)
        {
            case "Bomb"             : dp = DataPoint.PopwerUpBomb; break;
            case "Copy"             : dp = DataPoint.PopwerUpCopy; break;
            case "AlarmClock"       : dp = DataPoint.PopwerUpAlarm; break;
            case "FireWorks"        : dp = DataPoint.PopwerUpFirework; break;
            case "Speaker"          : dp = DataPoint.PopwerUpSpeaker; break;
            case "WaveBlast"        : dp = DataPoint.PopwerUpHydrant; break;
            case "WaterBalloon"     : dp = DataPoint.PopwerUpBalloon; break;
            case "Rocket"           : dp = DataPoint.PopwerUpRocket; break;
            // Matching is exact and case-sensitive, including the spaces in the two goodie box
            // names.
            case "rare goodie box"  : dp = DataPoint.PopwerUpRareEmoji; break;
            case "common goodie box": dp = DataPoint.PopwerUpCommonEmoji; break;
        }

        return GetInt(dp);
    }


	/// <summary>
	/// Returns the stored integer, first writing the default if the key is missing. A member with
	/// no SetDefault case, such as FacebookIncentReward, gets nothing written, and
	/// PlayerPrefs.GetInt then returns 0 for the missing key.
	/// </summary>
	public static int GetInt(DataPoint target)
	{
		// GetID is a pure switch, so calling it separately for the check and for the read yields
		// the same key.
		if(!PlayerPrefs.HasKey(GetID(target)))
		{
			SetDefault(target);
		}
		
		return PlayerPrefs.GetInt(GetID(target));
	}


	/// <summary>
	/// Uses the same lazy-default pattern as the integer getter. The value is written as a float
	/// only for RoundExtendThreshold.
	/// </summary>
	public static float GetFloat(DataPoint target)
	{
		if(!PlayerPrefs.HasKey(GetID(target)))
		{
			SetDefault(target);
		}
		
		return PlayerPrefs.GetFloat(GetID(target));
	}

	/// <summary>
	/// Used for the gem SKU members; a missing key is filled with its "gemspackN" default before it
	/// is read.
	/// </summary>
	public static string GetString(DataPoint target)
	{
		if(!PlayerPrefs.HasKey(GetID(target)))
		{
			SetDefault(target);
		}

		return PlayerPrefs.GetString(GetID(target));
	}

	/// <summary>
	/// Runs when a remote update has been received. It reads each value from GameConstants using
	/// the same key string that PlayerPrefs uses and clamps it into a fixed range before
	/// overwriting. For example, a remote LevelCap of 40 is stored as 25, and one of 0 is stored as
	/// 3. Every write overwrites, so after this runs the SetDefault values no longer matter for
	/// these keys.
	/// </summary>
	public static void OnSwerveUpdated()
	{

        LogIt.Tom(" **** Swerve update recieved. Player Level Cap locked to 10 to prevent Jailbreak.");


        //Level
        PlayerPrefs.SetInt(GetID(DataPoint.LevelCap), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.LevelCap)), 3, 25));
		
		
		//Token
		PlayerPrefs.SetInt(GetID(DataPoint.RoundExtendTime), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.RoundExtendTime)), 1, 60));
		// Round extend cost is held to 1..99; its default before any update is 20.
		PlayerPrefs.SetInt(GetID(DataPoint.RoundExtendCost), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.RoundExtendCost)), 1, 99));
		// The remote threshold arrives as an integer percent and is stored as one minus that
		// fraction. A remote 10 stays 10 after clamping and is stored as 1 - 10/100 = 0.9, which
		// matches the SetDefault value; a remote 0 becomes 1 and stores 0.99. Dividing by 100f
		// keeps the division in floating point instead of integers.
		PlayerPrefs.SetFloat(GetID(DataPoint.RoundExtendThreshold), 1f - (Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.RoundExtendThreshold)), 1, 99) / 100f));
		
		//Heart
		PlayerPrefs.SetInt(GetID(DataPoint.HeartRegenTime), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.HeartRegenTime)), 60, 3599));
		// Starting hearts have a floor of 5 and a cap of 99; the default of 10 sits inside this
		// range, as does the regen default of 600 within 60..3599.
		PlayerPrefs.SetInt(GetID(DataPoint.HeartStartingQuantity), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.HeartStartingQuantity)), 5, 99));
		PlayerPrefs.SetInt(GetID(DataPoint.HeartPackCost), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.HeartPackCost)), 10, 999));
		// The shortcut and three increase prices share the range 100..9999. Nothing here keeps
		// increases 1, 2 and 3 in rising order, though their defaults rise as 200, 400, 600.
		PlayerPrefs.SetInt(GetID(DataPoint.HeartLimitShortcutCost), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.HeartLimitShortcutCost)), 100, 9999));
		PlayerPrefs.SetInt(GetID(DataPoint.HeartLimitIncrease1Cost), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.HeartLimitIncrease1Cost)), 100, 9999));
		PlayerPrefs.SetInt(GetID(DataPoint.HeartLimitIncrease2Cost), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.HeartLimitIncrease2Cost)), 100, 9999));
		PlayerPrefs.SetInt(GetID(DataPoint.HeartLimitIncrease3Cost), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.HeartLimitIncrease3Cost)), 100, 9999));
		
		
		//Coin
		PlayerPrefs.SetInt(GetID(DataPoint.CoinPack1Cost), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.CoinPack1Cost)), 10, 9999));
		// Coin pack costs are held to 10..9999, which covers the defaults of 40, 300, 700 and
		// 1100.
		PlayerPrefs.SetInt(GetID(DataPoint.CoinPack2Cost), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.CoinPack2Cost)), 10, 9999));
		PlayerPrefs.SetInt(GetID(DataPoint.CoinPack3Cost), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.CoinPack3Cost)), 10, 9999));
		PlayerPrefs.SetInt(GetID(DataPoint.CoinPack4Cost), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.CoinPack4Cost)), 10, 9999));
		
		// Coin amounts are held to 1000..999999, which covers the defaults from 5000 to 150000.
		PlayerPrefs.SetInt(GetID(DataPoint.CoinPack1Amount), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.CoinPack1Amount)), 1000, 999999));
		PlayerPrefs.SetInt(GetID(DataPoint.CoinPack2Amount), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.CoinPack2Amount)), 1000, 999999));
		PlayerPrefs.SetInt(GetID(DataPoint.CoinPack3Amount), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.CoinPack3Amount)), 1000, 999999));
		PlayerPrefs.SetInt(GetID(DataPoint.CoinPack4Amount), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.CoinPack4Amount)), 1000, 999999));
		
		//Gem
		PlayerPrefs.SetString(GetID(DataPoint.GemPack1Sku), GameConstants.GetString(GetID(DataPoint.GemPack1Sku)));
		// SKU strings are copied as received, with no range or format check, unlike the numeric
		// values around them.
		PlayerPrefs.SetString(GetID(DataPoint.GemPack2Sku), GameConstants.GetString(GetID(DataPoint.GemPack2Sku)));
		PlayerPrefs.SetString(GetID(DataPoint.GemPack3Sku), GameConstants.GetString(GetID(DataPoint.GemPack3Sku)));
		PlayerPrefs.SetString(GetID(DataPoint.GemPack4Sku), GameConstants.GetString(GetID(DataPoint.GemPack4Sku)));
		PlayerPrefs.SetString(GetID(DataPoint.GemPack5Sku), GameConstants.GetString(GetID(DataPoint.GemPack5Sku)));
		PlayerPrefs.SetString(GetID(DataPoint.GemPack6Sku), GameConstants.GetString(GetID(DataPoint.GemPack6Sku)));
		
		// Gem amounts are held to 10..9999. The largest default, 6500, fits, but a remote value
		// above 9999 is cut down to 9999.
		PlayerPrefs.SetInt(GetID(DataPoint.GemPack1Amount), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.GemPack1Amount)), 10, 9999));
		PlayerPrefs.SetInt(GetID(DataPoint.GemPack2Amount), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.GemPack2Amount)), 10, 9999));
		PlayerPrefs.SetInt(GetID(DataPoint.GemPack3Amount), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.GemPack3Amount)), 10, 9999));
		PlayerPrefs.SetInt(GetID(DataPoint.GemPack4Amount), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.GemPack4Amount)), 10, 9999));
		PlayerPrefs.SetInt(GetID(DataPoint.GemPack5Amount), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.GemPack5Amount)), 10, 9999));
		PlayerPrefs.SetInt(GetID(DataPoint.GemPack6Amount), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.GemPack6Amount)), 10, 9999));
		
		//Mission
		PlayerPrefs.SetInt(GetID(DataPoint.MissionSwapCost), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.MissionSwapCost)), 1, 99));
		
		//Booster
		PlayerPrefs.SetInt(GetID(DataPoint.BoosterCostBonusScore), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.BoosterCostBonusScore)), 100, 9999));
		// All five booster prices share the range 100..9999, which covers the defaults of 600 to
		// 2000.
		PlayerPrefs.SetInt(GetID(DataPoint.BoosterCostDoubleBoxes), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.BoosterCostDoubleBoxes)), 100, 9999));
		PlayerPrefs.SetInt(GetID(DataPoint.BoosterCostExtraTime), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.BoosterCostExtraTime)), 100, 9999));
		PlayerPrefs.SetInt(GetID(DataPoint.BoosterCostRainbowQueue), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.BoosterCostRainbowQueue)), 100, 9999));
		PlayerPrefs.SetInt(GetID(DataPoint.BoosterCostSuperFill), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.BoosterCostSuperFill)), 100, 9999));
		
		//Amount
		PlayerPrefs.SetInt(GetID(DataPoint.BoosterAmountExtraTime), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.BoosterAmountExtraTime)), 10, 30));
		// The rainbow queue amount is held to 4..99 with a default of 15, while the extra time
		// amount above is held to 10..30 with a default of 10.
		PlayerPrefs.SetInt(GetID(DataPoint.BoosterAmountRainbowQueue), Mathf.Clamp(GameConstants.GetInt(GetID(DataPoint.BoosterAmountRainbowQueue)), 4, 99));


        //Powerup Weights
        PlayerPrefs.SetInt(GetID(DataPoint.PopwerUpBomb),           Mathf.Clamp(GameConstants.powerupWeights.bomb, 1, 999));
        // Weights come from the typed GameConstants.powerupWeights fields rather than from a key
        // lookup. The alarm, hydrant and balloon members take the timeExtender, waveBlast and
        // waterballoon fields. The floor of 1 keeps every stored weight above zero.
        PlayerPrefs.SetInt(GetID(DataPoint.PopwerUpCopy),           Mathf.Clamp(GameConstants.powerupWeights.copy, 1, 999));
        PlayerPrefs.SetInt(GetID(DataPoint.PopwerUpAlarm),          Mathf.Clamp(GameConstants.powerupWeights.timeExtender, 1, 999));
        PlayerPrefs.SetInt(GetID(DataPoint.PopwerUpFirework),       Mathf.Clamp(GameConstants.powerupWeights.firework, 1, 999));
        PlayerPrefs.SetInt(GetID(DataPoint.PopwerUpSpeaker),        Mathf.Clamp(GameConstants.powerupWeights.speaker, 1, 999));
        PlayerPrefs.SetInt(GetID(DataPoint.PopwerUpHydrant),        Mathf.Clamp(GameConstants.powerupWeights.waveBlast, 1, 999));
        PlayerPrefs.SetInt(GetID(DataPoint.PopwerUpBalloon),        Mathf.Clamp(GameConstants.powerupWeights.waterballoon, 1, 999));
        PlayerPrefs.SetInt(GetID(DataPoint.PopwerUpRocket),         Mathf.Clamp(GameConstants.powerupWeights.rocket, 1, 999));
        PlayerPrefs.SetInt(GetID(DataPoint.PopwerUpRareEmoji),      Mathf.Clamp(GameConstants.powerupWeights.rareGoodieBox, 1, 999));
        PlayerPrefs.SetInt(GetID(DataPoint.PopwerUpCommonEmoji),    Mathf.Clamp(GameConstants.powerupWeights.commonGoodieBox, 1, 999));

        //Tells IAP
        List<string> gemskus = new List<string>();
        // SKUs are read again from GameConstants in pack order 1 to 6, so the list matches what
        // was just written to PlayerPrefs.
        gemskus.Add(GameConstants.GetString(GetID(DataPoint.GemPack1Sku)));
        gemskus.Add(GameConstants.GetString(GetID(DataPoint.GemPack2Sku)));
        gemskus.Add(GameConstants.GetString(GetID(DataPoint.GemPack3Sku)));
        gemskus.Add(GameConstants.GetString(GetID(DataPoint.GemPack4Sku)));
        gemskus.Add(GameConstants.GetString(GetID(DataPoint.GemPack5Sku)));
        gemskus.Add(GameConstants.GetString(GetID(DataPoint.GemPack6Sku)));
        // This runs after all PlayerPrefs writes. FacebookIncentReward receives no value in this
        // method.
        PurchaseService.Instance.AddSKUs(gemskus);

    }

    /// <summary>
    /// Writes the hard-coded first-run value for one member. It is called only from the three
    /// getters when the key is missing, so it never replaces a stored or remotely updated value.
    /// </summary>
    private static void SetDefault(DataPoint target)
    {
        switch (target)
			{
			// The default cap of 25 equals the top of the 3..25 range that OnSwerveUpdated
			// applies.
			case DataPoint.LevelCap: PlayerPrefs.SetInt(GetID(DataPoint.LevelCap), 25); break;
			
			case DataPoint.RoundExtendTime: PlayerPrefs.SetInt(GetID(DataPoint.RoundExtendTime), 10); break;
			case DataPoint.RoundExtendCost: PlayerPrefs.SetInt(GetID(DataPoint.RoundExtendCost), 20); break;
			// Stored directly as the fraction 0.9, the same value that a remote 10 percent
			// produces in OnSwerveUpdated.
			case DataPoint.RoundExtendThreshold: PlayerPrefs.SetFloat(GetID(DataPoint.RoundExtendThreshold), 0.9f); break;
			
			// Heart regen defaults to 600, and the starting quantity and prices below are the
			// values used until the first remote update.
			case DataPoint.HeartRegenTime: PlayerPrefs.SetInt(GetID(DataPoint.HeartRegenTime), 600); break;
			case DataPoint.HeartStartingQuantity: PlayerPrefs.SetInt(GetID(DataPoint.HeartStartingQuantity), 10); break;
			case DataPoint.HeartPackCost: PlayerPrefs.SetInt(GetID(DataPoint.HeartPackCost), 30); break;
			case DataPoint.HeartLimitShortcutCost: PlayerPrefs.SetInt(GetID(DataPoint.HeartLimitShortcutCost), 1000); break;
			case DataPoint.HeartLimitIncrease1Cost: PlayerPrefs.SetInt(GetID(DataPoint.HeartLimitIncrease1Cost), 200); break;
			case DataPoint.HeartLimitIncrease2Cost: PlayerPrefs.SetInt(GetID(DataPoint.HeartLimitIncrease2Cost), 400); break;
			case DataPoint.HeartLimitIncrease3Cost: PlayerPrefs.SetInt(GetID(DataPoint.HeartLimitIncrease3Cost), 600); break;
			
			case DataPoint.CoinPack1Cost: PlayerPrefs.SetInt(GetID(DataPoint.CoinPack1Cost), 40); break;
			case DataPoint.CoinPack2Cost: PlayerPrefs.SetInt(GetID(DataPoint.CoinPack2Cost), 300); break;
			case DataPoint.CoinPack3Cost: PlayerPrefs.SetInt(GetID(DataPoint.CoinPack3Cost), 700); break;
			case DataPoint.CoinPack4Cost: PlayerPrefs.SetInt(GetID(DataPoint.CoinPack4Cost), 1100); break;
			
			case DataPoint.CoinPack1Amount: PlayerPrefs.SetInt(GetID(DataPoint.CoinPack1Amount), 5000); break;
			case DataPoint.CoinPack2Amount: PlayerPrefs.SetInt(GetID(DataPoint.CoinPack2Amount), 40000); break;
			case DataPoint.CoinPack3Amount: PlayerPrefs.SetInt(GetID(DataPoint.CoinPack3Amount), 95000); break;
			case DataPoint.CoinPack4Amount: PlayerPrefs.SetInt(GetID(DataPoint.CoinPack4Amount), 150000); break;

			// The default SKUs follow the pattern gemspack1 to gemspack6 by pack number.
			case DataPoint.GemPack1Sku: PlayerPrefs.SetString(GetID(DataPoint.GemPack1Sku), "gemspack1"); break;
			case DataPoint.GemPack2Sku: PlayerPrefs.SetString(GetID(DataPoint.GemPack2Sku), "gemspack2"); break;
			case DataPoint.GemPack3Sku: PlayerPrefs.SetString(GetID(DataPoint.GemPack3Sku), "gemspack3"); break;
			case DataPoint.GemPack4Sku: PlayerPrefs.SetString(GetID(DataPoint.GemPack4Sku), "gemspack4"); break;
			case DataPoint.GemPack5Sku: PlayerPrefs.SetString(GetID(DataPoint.GemPack5Sku), "gemspack5"); break;
			case DataPoint.GemPack6Sku: PlayerPrefs.SetString(GetID(DataPoint.GemPack6Sku), "gemspack6"); break;
			
				
			// Default gem amounts rise from 80 to 6500 across the six packs.
			case DataPoint.GemPack1Amount: PlayerPrefs.SetInt(GetID(DataPoint.GemPack1Amount), 80); break;
			case DataPoint.GemPack2Amount: PlayerPrefs.SetInt(GetID(DataPoint.GemPack2Amount), 220); break;
			case DataPoint.GemPack3Amount: PlayerPrefs.SetInt(GetID(DataPoint.GemPack3Amount), 500); break;
			case DataPoint.GemPack4Amount: PlayerPrefs.SetInt(GetID(DataPoint.GemPack4Amount), 1200); break;
			case DataPoint.GemPack5Amount: PlayerPrefs.SetInt(GetID(DataPoint.GemPack5Amount), 3100); break;
			case DataPoint.GemPack6Amount: PlayerPrefs.SetInt(GetID(DataPoint.GemPack6Amount), 6500); break;
			
			case DataPoint.MissionSwapCost: PlayerPrefs.SetInt(GetID(DataPoint.MissionSwapCost), 30); break;
			
			case DataPoint.BoosterCostBonusScore: PlayerPrefs.SetInt(GetID(DataPoint.BoosterCostBonusScore), 600); break;
			case DataPoint.BoosterCostDoubleBoxes: PlayerPrefs.SetInt(GetID(DataPoint.BoosterCostDoubleBoxes), 1200); break;
			case DataPoint.BoosterCostExtraTime: PlayerPrefs.SetInt(GetID(DataPoint.BoosterCostExtraTime), 600); break;
			case DataPoint.BoosterCostRainbowQueue: PlayerPrefs.SetInt(GetID(DataPoint.BoosterCostRainbowQueue), 2000); break;
			case DataPoint.BoosterCostSuperFill: PlayerPrefs.SetInt(GetID(DataPoint.BoosterCostSuperFill), 900); break;
			
			case DataPoint.BoosterAmountExtraTime: PlayerPrefs.SetInt(GetID(DataPoint.BoosterAmountExtraTime), 10); break;
			case DataPoint.BoosterAmountRainbowQueue: PlayerPrefs.SetInt(GetID(DataPoint.BoosterAmountRainbowQueue), 15); break;

            // Default weights are 1 for bomb and copy, 10 for each of the six other powerups, 2
            // for the rare goodie box and 38 for the common one, which totals 102.
            case DataPoint.PopwerUpBomb:			PlayerPrefs.SetInt(GetID(DataPoint.PopwerUpBomb),		1);	break;
            case DataPoint.PopwerUpCopy:			PlayerPrefs.SetInt(GetID(DataPoint.PopwerUpCopy),		1);	break;
            case DataPoint.PopwerUpAlarm:			PlayerPrefs.SetInt(GetID(DataPoint.PopwerUpAlarm),		10);	break;
            case DataPoint.PopwerUpFirework:		PlayerPrefs.SetInt(GetID(DataPoint.PopwerUpFirework),	10);	break;
            case DataPoint.PopwerUpSpeaker:			PlayerPrefs.SetInt(GetID(DataPoint.PopwerUpSpeaker),	10);	break;
            case DataPoint.PopwerUpHydrant:			PlayerPrefs.SetInt(GetID(DataPoint.PopwerUpHydrant),	10);	break;
            case DataPoint.PopwerUpBalloon:			PlayerPrefs.SetInt(GetID(DataPoint.PopwerUpBalloon),	10);	break;
            case DataPoint.PopwerUpRocket:			PlayerPrefs.SetInt(GetID(DataPoint.PopwerUpRocket),		10);	break;
            case DataPoint.PopwerUpRareEmoji:		PlayerPrefs.SetInt(GetID(DataPoint.PopwerUpRareEmoji),	2);		break;
            case DataPoint.PopwerUpCommonEmoji:		PlayerPrefs.SetInt(GetID(DataPoint.PopwerUpCommonEmoji),38);	break;
                			
			// FacebookIncentReward falls through to here and gets no stored default, so GetInt
			// returns 0 for it until something writes the key.
			default: break;
		}
	}

	/// <summary>
	/// Maps each member to its PlayerPrefs key. OnSwerveUpdated passes the same string to
	/// GameConstants, so changing a key here changes both lookups and leaves any value already
	/// stored under the old key unread.
	/// </summary>
	private static string GetID(DataPoint target)
	{
		switch (target)
		{
		// Keys from here down to the boosters are upper case with underscores.
		case DataPoint.LevelCap: return "LEVEL_CAP";
		
		case DataPoint.RoundExtendTime: return "ROUND_EXTEND_TIME";
		case DataPoint.RoundExtendCost: return "ROUND_EXTEND_COST";
		case DataPoint.RoundExtendThreshold: return "ROUND_EXTEND_THRESHOLD";
		
		case DataPoint.HeartRegenTime: return "HEART_REGEN_TIME";
		case DataPoint.HeartStartingQuantity: return "HEART_STARTING_QUANTITY";
		case DataPoint.HeartPackCost: return "HEART_PACK_COST";
		case DataPoint.HeartLimitShortcutCost: return "HEART_LIMIT_SHORTCUT_COST";
		case DataPoint.HeartLimitIncrease1Cost: return "HEART_LIMIT_INCREASE1_COST";
		case DataPoint.HeartLimitIncrease2Cost: return "HEART_LIMIT_INCREASE2_COST";
		case DataPoint.HeartLimitIncrease3Cost: return "HEART_LIMIT_INCREASE3_COST";
		
		case DataPoint.CoinPack1Cost: return "COINPACK1_COST";
		case DataPoint.CoinPack2Cost: return "COINPACK2_COST";
		case DataPoint.CoinPack3Cost: return "COINPACK3_COST";
		case DataPoint.CoinPack4Cost: return "COINPACK4_COST";

		case DataPoint.CoinPack1Amount: return "COINPACK1_AMOUNT";
		case DataPoint.CoinPack2Amount: return "COINPACK2_AMOUNT";
		case DataPoint.CoinPack3Amount: return "COINPACK3_AMOUNT";
		case DataPoint.CoinPack4Amount: return "COINPACK4_AMOUNT";
			
		case DataPoint.GemPack1Sku: return "GEMPACK1_SKU";
		case DataPoint.GemPack2Sku: return "GEMPACK2_SKU";
		case DataPoint.GemPack3Sku: return "GEMPACK3_SKU";
		case DataPoint.GemPack4Sku: return "GEMPACK4_SKU";
		case DataPoint.GemPack5Sku: return "GEMPACK5_SKU";
		case DataPoint.GemPack6Sku: return "GEMPACK6_SKU";
			
		case DataPoint.GemPack1Amount: return "GEMPACK1_AMOUNT";
		case DataPoint.GemPack2Amount: return "GEMPACK2_AMOUNT";
		case DataPoint.GemPack3Amount: return "GEMPACK3_AMOUNT";
		case DataPoint.GemPack4Amount: return "GEMPACK4_AMOUNT";
		case DataPoint.GemPack5Amount: return "GEMPACK5_AMOUNT";
		case DataPoint.GemPack6Amount: return "GEMPACK6_AMOUNT";
			
		case DataPoint.MissionSwapCost: return "MISSION_SWAP_COST";
			
		case DataPoint.BoosterCostBonusScore: return "BOOSTER_COST_BONUS_SCORE";
		case DataPoint.BoosterCostDoubleBoxes: return "BOOSTER_COST_DOUBLE_BOXES";
		case DataPoint.BoosterCostExtraTime: return "BOOSTER_COST_EXTRA_TIME";
		case DataPoint.BoosterCostRainbowQueue: return "BOOSTER_COST_RAINBOW_QUEUE";
		case DataPoint.BoosterCostSuperFill: return "BOOSTER_COST_SUPER_FILL";
			
		case DataPoint.BoosterAmountExtraTime: return "BOOSTER_AMOUNT_EXTRA_TIME";
		case DataPoint.BoosterAmountRainbowQueue: return "BOOSTER_AMOUNT_RAINBOW_QUEUE";

        // This key is defined, but neither SetDefault nor OnSwerveUpdated writes it.
        case DataPoint.FacebookIncentReward: return "FB_INCENT_REWARD";
        
        // Powerup keys are mixed-case names that can contain spaces, unlike the keys above, and
        // GetInt(string) switches on exactly these strings.
        case DataPoint.PopwerUpBomb:			 return "Bomb";
        case DataPoint.PopwerUpCopy:			 return "Copy";
        case DataPoint.PopwerUpAlarm:			 return "AlarmClock";
        case DataPoint.PopwerUpFirework:		 return "FireWorks";
        case DataPoint.PopwerUpSpeaker:			 return "Speaker";
        case DataPoint.PopwerUpHydrant:			 return "WaveBlast";
        case DataPoint.PopwerUpBalloon:			 return "WaterBalloon";
        case DataPoint.PopwerUpRocket:			 return "Rocket";
        case DataPoint.PopwerUpRareEmoji:		 return "rare goodie box";
        case DataPoint.PopwerUpCommonEmoji:		 return "common goodie box";

            // Every declared member has a case above, so only a value cast from outside the enum
            // reaches this branch.
            default: return string.Empty;
				}
	}


}
