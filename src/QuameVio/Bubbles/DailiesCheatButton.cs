/*
 * Public handlers, suited to UI buttons, that call test routines on game singletons. They can
 * trigger a daily, add boosters, fill a test leaderboard, skip the tutorial, complete missions, or
 * run a save merge with a fixed old player record.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.Emoji
{
public class DailiesCheatButton : MonoBehaviour {

    public void Awake()
    {
        gameObject.SetActive(true);
    }
    public void TestDaily(){
		DailiesManager.instance.TestDaily();
	}
	public void TestBoosters(){
		ItemService.instance.AddBoosters();
		
	}
	public void TestLeaderboard(){
		BaseLeaderboardService.instance.TestBoard();
	}
    public void SkipTutorial()
    {
        // Adds one completed mission, unlocks a background and closes the tutorial through
        // FTUEManager. It then needs a TitleController in the scene to enter world 0, since
        // FindObjectOfType returns null when none exists.
        SaveService.Instance.playerData.completedMissions++;
        BackgroundManager.UnlockBackground();
        FTUEManager.CloseFTUE();
        GameObject.FindObjectOfType<TitleController>().TryGoToWorld(0);
    }
    public void CompleteFirstTwoMissions() {
        // Needs a MissionHUDManager in the loaded scene.
        GameObject.FindObjectOfType<MissionHUDManager>().test();
    }

    static System.Action<bool> testCallback;

    public void SelbetiaMergeTest() {
        //old data player is backwards + ftue is done
        PlayerData oldServerData = new PlayerData();

        // Builds a fixed older player record to feed the merge test.
        oldServerData.activeCharacter = CharacterEnum.GENE;
        oldServerData.activeLocation = EmojiLocationEnum.Animals;
        oldServerData.coins = 1234;
        oldServerData.gems = 567;
        oldServerData.playerLevel = 5;
        oldServerData.completedLocationIndex = 1;
        oldServerData.geneLevel = 0;
        oldServerData.hiFiveLevel = 2;

        // Eighteen rescue entries with ids 0 to 17. Ids 0 to 11 use true for both flags, with
        // matching second and third arguments; ids 12 to 17 use 0 as the third argument and false
        // flags.
        List<EmojiRescueData> emojiRescues = new List<EmojiRescueData>();
        //animal r5 saved
        emojiRescues.Add(EmojiRescueData.GetInstance(0, 1, 1, true, true));
        emojiRescues.Add(EmojiRescueData.GetInstance(1, 1, 1, true, true));
        emojiRescues.Add(EmojiRescueData.GetInstance(2, 1, 1, true, true));
        //r3
        emojiRescues.Add(EmojiRescueData.GetInstance(3, 2, 2, true, true));
        emojiRescues.Add(EmojiRescueData.GetInstance(4, 2, 2, true, true));
        emojiRescues.Add(EmojiRescueData.GetInstance(5, 2, 2, true, true));
        //r2
        emojiRescues.Add(EmojiRescueData.GetInstance(6, 3, 3, true, true));
        emojiRescues.Add(EmojiRescueData.GetInstance(7, 3, 3, true, true));
        emojiRescues.Add(EmojiRescueData.GetInstance(8, 3, 3, true, true));
        //r0
        emojiRescues.Add(EmojiRescueData.GetInstance(9, 5, 5, true, true));
        emojiRescues.Add(EmojiRescueData.GetInstance(10, 5, 5, true, true));
        //r5 saved
        emojiRescues.Add(EmojiRescueData.GetInstance(11, 1, 1, true, true));
        //r5
        emojiRescues.Add(EmojiRescueData.GetInstance(12, 1, 0, false, false));
        //r0
        emojiRescues.Add(EmojiRescueData.GetInstance(13, 5, 0, false, false));
        //r2
        emojiRescues.Add(EmojiRescueData.GetInstance(14, 3, 0, false, false));
        //r3
        emojiRescues.Add(EmojiRescueData.GetInstance(15, 2, 0, false, false));
        //r5
        emojiRescues.Add(EmojiRescueData.GetInstance(16, 1, 0, false, false));
        //lava
        emojiRescues.Add(EmojiRescueData.GetInstance(17, 0, 0, false, false));

        oldServerData.emojiSavedData = emojiRescues;

        // The record and the true argument go to the merge, and the callback loads the home screen
        // whatever the success flag says.
        SaveService.Instance.Selbetia_TestDataMergeEvent(oldServerData, true, delegate(bool sucees) {
            BaseSceneController.LoadHomeScreen();
        });
    }
}
}
