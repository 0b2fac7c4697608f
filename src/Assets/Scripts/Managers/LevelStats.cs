/*
 * Collects per-round statistics in public static fields and reports them as analytics events.
 * BeginTracking resets every counter, records the character and booster choices and sends a
 * level-started event. Code that updates the fields during play writes them directly.
 * FinishTracking then sends a "levelComplete" custom event built from those fields plus the saved
 * high score, and OnApplicationQuit closes a round still open as CLOSED.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelStats : MonoBehaviour {
	/// <summary>
	/// Guards FinishTracking; true only between a BeginTracking and the matching FinishTracking.
	/// </summary>
	private static bool isTracking;

	public static CharacterEnum character;
	public static LevelOutcome levelOutcome;
	public static int bubblesUsed;
	public static int frenzyUsedAmount;
	public static int superFillAmount;
	public static int superUsedAmount;
	public static bool boostersUsed_extraTime;
	public static bool boostersUsed_superFill;
	public static bool boostersUsed_doubleBoxes;
	public static bool boostersUsed_bonusScore;
	public static bool boostersUsed_rainbowQueue;
	public static int timeRemaining;
	public static int roundScore;
	public static int roundEmojis;
	public static int emojiBoxesCommon;
	public static int emojiBoxesRare;
	public static int emojiBoxesCharacterCommon;
	public static int emojiBoxesCharacterRare;
	public static int emojiBoxesSmallCoins;
	public static int emojiBoxesLargeCoins;
	public static int emojiBoxesGems;
	public static int emojiBoxesHearts;
	public static int totalCoinBonus;
	public static int totalGemsBonus;
	public static int totalHeartsBonus;

	public static void BeginTracking(

		CharacterEnum chosenCharacter,
		bool usedExtraTime,
		bool usedSuperFill,
		bool usedDoubleBoxes,
		bool usedBonusScore,
		bool usedRainbowQueue

		) {
		isTracking = true;

		character = chosenCharacter;
		// Counters are zeroed so values from a previous round never reach this round's report,
		// while the booster flags are copied from the arguments.
		bubblesUsed = 0;
		frenzyUsedAmount = 0;
		superFillAmount = 0;
		superUsedAmount = 0;
		boostersUsed_extraTime = usedExtraTime;
		boostersUsed_superFill = usedSuperFill;
		boostersUsed_doubleBoxes = usedDoubleBoxes;
		boostersUsed_bonusScore = usedBonusScore;
		boostersUsed_rainbowQueue = usedRainbowQueue;
		timeRemaining = 0;
		roundScore = 0;
		roundEmojis = 0;
		emojiBoxesCommon = 0;
		emojiBoxesRare = 0;
		emojiBoxesCharacterCommon = 0;
		emojiBoxesCharacterRare = 0;
		emojiBoxesSmallCoins = 0;
		emojiBoxesLargeCoins = 0;
		emojiBoxesGems = 0;
		emojiBoxesHearts = 0;
		totalCoinBonus = 0;
		totalGemsBonus = 0;
		totalHeartsBonus = 0;

		Sony.Analytics.LevelStartedEvent(character, usedExtraTime, usedSuperFill, usedDoubleBoxes, usedBonusScore, usedRainbowQueue);
	}

	public static void FinishTracking(LevelOutcome outcome) {

		if (!isTracking) {
			LogIt.Warn("Cannot FinishTracking()... we never invoked BeginTracking().");
			return;
		}

		levelOutcome = outcome;

		// Payload keys are the event's field names and some differ from the static fields; for
		// example, superFillAmount is sent as superFilledAmount. The character is upper-cased and
		// levelOutcome is sent as the enum value. userHighScore is whatever the save data holds
		// when this runs.
		Dictionary<string, object> payload = new Dictionary<string, object>(){

			{"character", character.ToString().ToUpper()},
			{"levelOutcome", levelOutcome},
			{"bubblesUsed", bubblesUsed},
			{"frenzyUsedAmount", frenzyUsedAmount},
			{"superFilledAmount", superFillAmount},
			{"superUsedAmount", superUsedAmount},
			{"boosterUsed_extraTime", boostersUsed_extraTime},
			{"boosterUsed_superFill", boostersUsed_superFill},
			{"boosterUsed_doubleBoxes", boostersUsed_doubleBoxes},
			{"boosterUsed_bonusScore", boostersUsed_bonusScore},
			{"boosterUsed_rainbowQueue", boostersUsed_rainbowQueue},
			{"timeRemaining", timeRemaining},
			{"roundScore", roundScore},
			{"roundEmojis", roundEmojis},
			{"emojiBoxesCommon", emojiBoxesCommon},
			{"emojiBoxesRare", emojiBoxesRare},
			{"emojiBoxesCharacterCommon", emojiBoxesCharacterCommon},
			{"emojiBoxesCharacterRare", emojiBoxesCharacterRare},
			{"emojiBoxesSmallCoins", emojiBoxesSmallCoins},
			{"emojiBoxesLargeCoins", emojiBoxesLargeCoins},
			{"emojiBoxesGems", emojiBoxesGems},
			{"emojiBoxesHearts", emojiBoxesHearts},
			{"totalCoinBonus", totalCoinBonus},
			{"totalGemsBonus", totalGemsBonus},
			{"totalHeartsBonus", totalHeartsBonus},
			{"userHighScore", QuameVio.Emoji.SaveService.Instance.playerData.highestScore },
		};

		Sony.Analytics.CustomEvent("levelComplete", payload);
	    // Cleared after sending, so a second FinishTracking only logs a warning instead of
	    // reporting the round twice.
	    isTracking = false;
	}
	
	/// <summary>
	/// A quit in the middle of a round still reports that round, with outcome CLOSED.
	/// </summary>
	void OnApplicationQuit() {
		if (isTracking) {
			FinishTracking(LevelOutcome.CLOSED);
		}
	}
}

public enum LevelOutcome {
	FAILED,
	WIN,
	CLOSED,
	REPLAY,
	COMPLETED,
	QUIT
}
