/*
 * Holds the game's tunable numbers, store SKUs, push texts and power-up weights, with local
 * defaults that remote Swrve resources can overwrite. The first Awake fills two static
 * dictionaries and subscribes OnResourcesUpdated to the Sony resource event. Each time that event
 * fires, every dictionary key whose uid exists remotely is replaced, power-up weights and (when
 * present) ad display rules are read, ConstantsLoaded becomes true and ConstantsLoadedEvent is
 * raised. Callers read through GetInt, TryGetInt, GetString and TryGetString, which return the
 * defaults until a remote update arrives. The getters need Awake to have run, because the
 * dictionaries stay null until then.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SwrveUnity;
using SwrveUnityMiniJSON;
using SwrveUnity.ResourceManager;


/*
Add resources to the swrve panel with the same 'uid' as declared in GameConstants.Keys and use them like so from within the game:

GameConstants.GetInt("HEART_PACK_COST");
*/

public class GameConstants : MonoBehaviour {
	#region SWRVE_RESOURCE_KEYS
	/// <summary>
	/// Each constant is both the dictionary key and the Swrve resource uid. An int or string key is
	/// refreshed remotely only if Awake gave it a default, since OnResourcesUpdated walks the
	/// existing dictionary keys; the rewarded-video and power-up keys are instead read directly
	/// there.
	/// </summary>
	public static class Keys {
		public const string roundExtendTime = "ROUND_EXTEND_TIME";
		public const string roundExtendCost = "ROUND_EXTEND_COST";
		public const string roundExtendThreshold = "ROUND_EXTEND_THRESHOLD";
		public const string heartRegenTime = "HEART_REGEN_TIME";
		public const string heartStartingQuantity = "HEART_STARTING_QUANTITY";
		public const string heartPackCost = "HEART_PACK_COST";
		public const string heartLimitShortcutCost = "HEART_LIMIT_SHORTCUT_COST";
		public const string heartLimitIncrease1Cost = "HEART_LIMIT_INCREASE1_COST";
		public const string heartLimitIncrease2Cost = "HEART_LIMIT_INCREASE2_COST";
		public const string heartLimitIncrease3Cost = "HEART_LIMIT_INCREASE3_COST";
		public const string coinPack1Cost = "COINPACK1_COST";
		public const string coinPack2Cost = "COINPACK2_COST";
		public const string coinPack3Cost = "COINPACK3_COST";
		public const string coinPack4Cost = "COINPACK4_COST";
		public const string coinPack1Amount = "COINPACK1_AMOUNT";
		public const string coinPack2Amount = "COINPACK2_AMOUNT";
		public const string coinPack3Amount = "COINPACK3_AMOUNT";
		public const string coinPack4Amount = "COINPACK4_AMOUNT";
		public const string gemPack1Amount = "GEMPACK1_AMOUNT";
		public const string gemPack2Amount = "GEMPACK2_AMOUNT";
		public const string gemPack3Amount = "GEMPACK3_AMOUNT";
		public const string gemPack4Amount = "GEMPACK4_AMOUNT";
		public const string gemPack5Amount = "GEMPACK5_AMOUNT";
		public const string gemPack6Amount = "GEMPACK6_AMOUNT";
		public const string boosterCostBonusScore = "BOOSTER_COST_BONUS_SCORE";
		public const string boosterCostDoubleBoxes = "BOOSTER_COST_DOUBLE_BOXES";
		public const string boosterCostExtraTime = "BOOSTER_COST_EXTRA_TIME";
		public const string boosterCostRainbowQueue = "BOOSTER_COST_RAINBOW_QUEUE";
		public const string boosterCostSuperFill = "BOOSTER_COST_SUPER_FILL";
		public const string boosterAmountExtraTime = "BOOSTER_AMOUNT_EXTRA_TIME";
		public const string boosterAmountRainbowQueue = "BOOSTER_AMOUNT_RAINBOW_QUEUE";
		public const string levelCap = "LEVEL_CAP";
		public const string missionSwapCost = "MISSION_SWAP_COST";
		public const string facebookIncentReward = "FB_INCENT_REWARD";
		/// <summary>
		/// Read as a pair: the ad rules are applied only when both of these resources exist
		/// remotely.
		/// </summary>
		public const string rewardedVideoStates = "RAD_RULES_STATES";
		public const string rewardedVideoConditions = "RAD_RULES_CONDITIONS";

		/// <summary>
		/// String-valued keys, whose defaults live in the strings dictionary rather than ints.
		/// </summary>
		public const string gemPack1Sku = "GEMPACK1_SKU";
		public const string gemPack2Sku = "GEMPACK2_SKU";
		public const string gemPack3Sku = "GEMPACK3_SKU";
		public const string gemPack4Sku = "GEMPACK4_SKU";
		public const string gemPack5Sku = "GEMPACK5_SKU";
		public const string gemPack6Sku = "GEMPACK6_SKU";

		public const string pushSentHeart = "PUSH_SENT_HEART";
		public const string pushUnlockedItem = "PUSH_UNLOCKED_ITEM";
		public const string pushHighScore = "PUSH_HIGH_SCORE";
		public const string pushLeaderboardPassed = "PUSH_LB_PASSED";
		public const string pushLeaderboardCatchingUp = "PUSH_LB_CATCHINGUP";
		public const string pushLeaderboardTookLead = "PUSH_LB_TOOKLEAD";

		/// <summary>
		/// Held in neither dictionary; its attributes are copied field by field into
		/// powerupWeights.
		/// </summary>
		public const string powerupWeights = "POWERUP_WEIGHTS";
	}
	#endregion

	/// <summary>
	/// A single shared instance whose fields OnResourcesUpdated overwrites in place rather than
	/// replacing the object, so any reader of this reference sees remote values after an update.
	/// </summary>
	public static PowerupWeights powerupWeights = new PowerupWeights();
	/// <summary>
	/// The field initialisers are the fallbacks: any attribute missing from the remote
	/// POWERUP_WEIGHTS resource keeps the current value, so a resource that sets only Bomb to 5
	/// changes bomb alone.
	/// </summary>
	public class PowerupWeights {
		public int bomb = 1;
		public int copy = 1;
		public int firework = 10;
		public int rocket = 10;
		public int speaker = 10;
		public int timeExtender = 10;
		public int waterballoon = 10;
		public int waveBlast = 10;
		public int commonGoodieBox = 38;
		public int rareGoodieBox = 2;
	}

	// dictionary based, simpler to change state
	private static Dictionary<string, int> ints;

	/// <summary>
	/// Store SKUs and push texts, created by the first Awake like ints.
	/// </summary>
	private static Dictionary<string, string> strings;

	/// <summary>
	/// Static, so with scene reloads or duplicate GameConstants objects only the first Awake
	/// subscribes and builds defaults. Later ones return at once, which keeps the handlers from
	/// being added twice and keeps remote values from being reset to defaults.
	/// </summary>
	private static bool initialized = false;
	private void Awake() {
		if (initialized) return;
		initialized = true;

		// ArBTestingService.OnSwerveUpdated will then run each time ConstantsLoadedEvent is raised
		// at the end of OnResourcesUpdated.
		ConstantsLoadedEvent += ArBTestingService.OnSwerveUpdated;
		Sony.SonyServices.onSwrveResourcesUpdated += OnResourcesUpdated;

		// DEFAULT VALUES, only used if the game cannot fetch from swrve
		ints = new Dictionary<string, int> {
			{ Keys.roundExtendTime, 10 },
			{ Keys.roundExtendCost, 20 },
			{ Keys.roundExtendThreshold, 10 },
			{ Keys.heartRegenTime, 10 * 60 },
			{ Keys.heartStartingQuantity, 10 },
			{ Keys.heartPackCost, 30 },
			{ Keys.heartLimitShortcutCost, 1000 },
			{ Keys.heartLimitIncrease1Cost, 200 },
			{ Keys.heartLimitIncrease2Cost, 400 },
			{ Keys.heartLimitIncrease3Cost, 600 },
			{ Keys.coinPack1Cost, 40 },
			{ Keys.coinPack2Cost, 300 },
			{ Keys.coinPack3Cost, 700 },
			{ Keys.coinPack4Cost, 1100 },
			{ Keys.coinPack1Amount, 5000 },
			{ Keys.coinPack2Amount, 40000 },
			{ Keys.coinPack3Amount, 95000 },
			{ Keys.coinPack4Amount, 150000 },
			{ Keys.gemPack1Amount, 80 },
			{ Keys.gemPack2Amount, 220 },
			{ Keys.gemPack3Amount, 500 },
			{ Keys.gemPack4Amount, 1200 },
			{ Keys.gemPack5Amount, 3100 },
			{ Keys.gemPack6Amount, 6500 },
			{ Keys.boosterCostBonusScore, 600 },
			{ Keys.boosterCostDoubleBoxes, 1200 },
			{ Keys.boosterCostExtraTime, 600 },
			{ Keys.boosterCostRainbowQueue, 2000 },
			{ Keys.boosterCostSuperFill, 900 },
			{ Keys.boosterAmountExtraTime, 10 },
			{ Keys.boosterAmountRainbowQueue, 15 },
			{ Keys.levelCap, 25 },
			{ Keys.missionSwapCost, 30 },
			{ Keys.facebookIncentReward, 0 },
		};

		strings = new Dictionary<string, string> {
			{ Keys.gemPack1Sku, "gempack1" },
			{ Keys.gemPack2Sku, "gempack2" },
			{ Keys.gemPack3Sku, "gempack3" },
			{ Keys.gemPack4Sku, "gempack4" },
			{ Keys.gemPack5Sku, "gempack5" },
			{ Keys.gemPack6Sku, "gempack6" },
			{ Keys.pushSentHeart, "{name} sent you a heart!" },
			{ Keys.pushUnlockedItem, "{name} just unlocked {item}" },
			{ Keys.pushHighScore, "{name} got a NEW HIGH SCORE!" },
			{ Keys.pushLeaderboardPassed, "{name} passed you on the leaderboard!" },
			{ Keys.pushLeaderboardCatchingUp, "{name} is about to overtake you! Don’t lose your spot!" },
			{ Keys.pushLeaderboardTookLead, "You lost the top spot to {name}!" },
		};
	}

	#region SWRVE_REMOTE_CONFIGURATION
	/// <summary>
	/// Can run on every Sony resource update. For keys absent remotely, each run keeps whatever the
	/// previous run left, not necessarily the defaults.
	/// </summary>
	public static void OnResourcesUpdated() {
		SwrveResourceManager resourceManager = SwrveComponent.Instance.SDK.ResourceManager;
		string report = "--- Swrve updated GameConstants with remote values ---\n";
		int count = 0;

		// Iterating a copy of the keys lets the loop assign into ints without enumerating the
		// dictionary it is changing.
		List<string> keyList = new List<string> (ints.Keys);
		foreach (string key in keyList) {
			if (resourceManager.UserResources.ContainsKey (key)) {
				// The attribute name equals the uid, so a resource HEART_PACK_COST needs an
				// attribute also named HEART_PACK_COST. If the resource exists but lacks it, the
				// default 0 is stored and the game sees a cost of 0.
				int intVal = resourceManager.GetResourceAttribute<int> (key, key, 0);
				report += "\n> " + key + "\n      Local: " + ints [key] + "   Remote: " + intVal;

				ints [key] = Convert.ToInt32 (intVal);
				count++;
			}
		}

		List<string> keyList2 = new List<string> (strings.Keys);
		foreach (string key in keyList2) {
			if (resourceManager.UserResources.ContainsKey (key)) {
				// Same uid-as-attribute rule as the int loop; a resource without the matching
				// attribute stores the text "-".
				string text = resourceManager.GetResourceAttribute<string> (key, key, "-");
				report += "\n> " + key + "\n      Local: " + strings [key] + "   Remote: " + text;
				strings [key] = text.ToString ();
				count++;
			}
		}

		report += "\n\nTotal GameConstants updated: " + count + "\n\n";
		LogIt.Log(report);

		// Independent of the loops above: each weight reads its own attribute name and falls back
		// to the weight it already holds.
		if (resourceManager.UserResources.ContainsKey(Keys.powerupWeights)) {
			report = "--- Swrve updated Powerup weights with remote values ---\n";
			SwrveResource rPowerupWeights = resourceManager.GetResource(Keys.powerupWeights);
			GameConstants.powerupWeights.bomb = rPowerupWeights.GetAttribute<int>("Bomb", GameConstants.powerupWeights.bomb);
			GameConstants.powerupWeights.commonGoodieBox = rPowerupWeights.GetAttribute<int>("commonGoodieBox", GameConstants.powerupWeights.commonGoodieBox);
			GameConstants.powerupWeights.copy = rPowerupWeights.GetAttribute<int>("Copy", GameConstants.powerupWeights.copy);
			GameConstants.powerupWeights.firework = rPowerupWeights.GetAttribute<int>("Firework", GameConstants.powerupWeights.firework);
			GameConstants.powerupWeights.rareGoodieBox = rPowerupWeights.GetAttribute<int>("rareGoodieBox", GameConstants.powerupWeights.rareGoodieBox);
			GameConstants.powerupWeights.rocket = rPowerupWeights.GetAttribute<int>("Rocket", GameConstants.powerupWeights.rocket);
			GameConstants.powerupWeights.speaker = rPowerupWeights.GetAttribute<int>("Speaker", GameConstants.powerupWeights.speaker);
			GameConstants.powerupWeights.timeExtender = rPowerupWeights.GetAttribute<int>("TimeExtender", GameConstants.powerupWeights.timeExtender);
			GameConstants.powerupWeights.waterballoon = rPowerupWeights.GetAttribute<int>("WaterBalloon", GameConstants.powerupWeights.waterballoon);
			GameConstants.powerupWeights.waveBlast = rPowerupWeights.GetAttribute<int>("WaveBlast", GameConstants.powerupWeights.waveBlast);
			LogIt.Log(report);
		}

		// The values arrive as strings. States go through Convert.ToBoolean, which accepts only
		// true or false in any case, and conditions go through Convert.ToInt32, which throws
		// FormatException on text such as "5s". An exception here skips setting ConstantsLoaded
		// and raising the event.
		if (resourceManager.UserResources.ContainsKey (Keys.rewardedVideoStates) && resourceManager.UserResources.ContainsKey (Keys.rewardedVideoConditions)) {
			// Declared without new; every field is assigned below before the struct is passed,
			// which C# requires for a local struct.
			Sony.AdDisplayRules displayRules;
			displayRules.allowBooster = Convert.ToBoolean(resourceManager.GetResourceAttribute<string>(Keys.rewardedVideoStates, "allowBooster", "true"));
			displayRules.allowOutOfHearts = Convert.ToBoolean(resourceManager.GetResourceAttribute<string>(Keys.rewardedVideoStates, "allowOutOfHearts", "true"));
			displayRules.allowMissionSwap = Convert.ToBoolean(resourceManager.GetResourceAttribute<string>(Keys.rewardedVideoStates, "allowMissionSwap", "true"));
			displayRules.sharedCooldownTimer = Convert.ToInt32(resourceManager.GetResourceAttribute<string>(Keys.rewardedVideoConditions, "sharedCooldownTimer", "0"));
			displayRules.sharedMaxViews = Convert.ToInt32(resourceManager.GetResourceAttribute<string>(Keys.rewardedVideoConditions, "sharedMaxViews", "0"));

			UnityEngine.Debug.LogError("GOT " + displayRules.sharedMaxViews);

			Sony.Advertising.SetDisplayRulesAndInitRewardedVideo(displayRules);
		}

		// Set before the event is raised, so handlers that check ConstantsLoaded or call the
		// getters see it as true and skip the not-loaded warnings.
		ConstantsLoaded = true;
		if (ConstantsLoadedEvent != null) {
			ConstantsLoadedEvent();
		}
	}
	#endregion

	#region PUBLIC_METHODS
	/// <summary>
	/// Raised after each remote update, not only the first; OnResourcesUpdated checks for null so
	/// it is safe to raise with no subscribers.
	/// </summary>
	public static event Action ConstantsLoadedEvent;
	public static bool ConstantsLoaded { get; private set; }
	/// usage: attempt to get a value, otherwise issue a log or handle
	///         string sku;
	///			if (GameConstants.TryGetString("GEMPACK1_SKU", out sku)):
	/// 		button.SetText(sku)
	/// 	or handle the false case.
	/// This method does not throw, will gracefully check a bad key.
	/// Logs some debug errors if called before GameConstants.ConstantsLoaded.
	public static bool TryGetString(string key, out string value) {
		value = null;
		if (string.IsNullOrEmpty(key)) {
			Debug.LogError("GameConstants.TryGetString()\n> Null or" +
			               " empty key supplied.");
			return false;
		}

		// A missing key returns false without logging, unlike TryGetInt, and value ends up null.
		// The not-loaded warning is logged only on a successful lookup.
		if (strings.TryGetValue(key, out value)) {
			if (!ConstantsLoaded) {
				Debug.LogWarning("GameConstants.TryGetString()\n> We are running" +
				                 " before ConstantsLoaded.");
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns null both for a bad key and for a missing one, logging an error in each case; the
	/// not-loaded warning is logged on every early call.
	/// </summary>
	public static string GetString(string key) {
		if (string.IsNullOrEmpty(key)) {
			Debug.LogError("GameConstants.GetString()\n> Got a null or" +
			               " empty key.");
			return null;
		}

		if (!ConstantsLoaded) {
			Debug.LogWarning("GameConstants.GetString()\n> We are running" +
			                 " before ConstantsLoaded.");
		}

		string value = null;
		if (strings.TryGetValue(key, out value)) {
			return value;
		}

		Debug.LogError("GameConstants.GetString()\n> Cannot find key: " + key);
		return null;
	}

	public static bool TryGetInt(string key, out int i) {
		// This -1 survives only for a null or empty key. On a missing key TryGetValue overwrites
		// it with 0, so callers must check the return value rather than i.
		i = -1;
		if (string.IsNullOrEmpty(key)) {
			Debug.LogError("GameConstants.TryGetInt()\n> Got a null or empty key.");
			return false;
		}

		if (!ConstantsLoaded) {
			Debug.LogWarning("GameConstants.TryGetInt()\n> We are running before ConstantsLoaded.");
		}

		if (ints.TryGetValue(key, out i)) {
			return true;
		}

		Debug.LogError("GameConstants.TryGetInt\n> Cannot find key: " + key);
		return false;
	}

	/// <summary>
	/// Limits the GetInt not-loaded warning to its first early call; the other getters warn on
	/// every early call.
	/// </summary>
	private static bool reportedGetIntConstantsNotLoaded = false;
	/// <summary>
	/// Returns 0 for a bad or missing key, the same as a real stored zero such as the
	/// FB_INCENT_REWARD default, so use TryGetInt when absence matters.
	/// </summary>
	public static int GetInt(string key) {
		if (string.IsNullOrEmpty(key)) {
			Debug.LogError("GameConstants.GetInt()\n> Null or empty key supplied.");
			return 0;
		}

		if (!ConstantsLoaded && !reportedGetIntConstantsNotLoaded) {
			Debug.LogWarning("GameConstants.GetInt()\n>  We are running before ConstantsLoaded.");
			reportedGetIntConstantsNotLoaded = true;
		}

		int value = 0;
		if (ints.TryGetValue(key, out value)) {
			return value;
		}

		Debug.LogError("GameConstants.GetInt()\n> Cannot find key: " + key);
		return 0;
	}
	#endregion
}
