/*
 * Runs the whole player in a child process through PlayerProcess. Each test seeds its data folder
 * with a profile, a Facebook file or remote-value files, scripts taps, waits and shots, and
 * asserts on the text the player prints. Some tests point two processes at one temporary
 * server-data file through PLAYER_SERVER_DATA, so that state saved by one run is read by the next.
 * Output split on "scene: " has the first screen dump at index 1.
 */
using System;
using System.IO;
using Xunit;

public class SocialTests
{
    /// <summary>
    /// Taps the age gate's Key1 and Key8 and closes it. Tests whose profile already holds playerAge
    /// skip this step.
    /// </summary>
    private const string Gate = "wait 2; tap Key1; tap Key8; tap CloseButton; wait 1; ";
    /// <summary>
    /// This has no closing brace, so callers append more fields and close it. Substring(1) drops
    /// the opening brace so the fields can follow a loggedIn field.
    /// </summary>
    private const string Me = "{\"id\":\"me\",\"name\":\"Mia Player\"";

    [Fact]
    public void FacebookShowsFriendsAndAFriendsHeartIsAccepted()
    {
        // One pending request comes from friend f1 with SentLife data. The second friend has no
        // request and is expected only on the send-lives list.
        using var player = new PlayerProcess().Write("facebook.json", Me + ",\"friends\":{\"f1\":\"Ann Lee\",\"f2\":\"Bob Stone\"},"
            + "\"requests\":[{\"id\":\"r1\",\"from\":\"f1\",\"to\":\"me\",\"data\":\"SentLife\",\"message\":\"A heart for you\"}]}");
        // Three screen dumps fill steps[1] to steps[3]: the mail message with 10 lives, 11 lives
        // after accepting, then the friend list for sending lives.
        string[] steps = player.Run(Gate + "tap FacebookButton; wait 3; tap StartButton; wait 3; tap MailButton; wait 1; screen; "
            + "tap AcceptButton; wait 1; screen; tap SendLivesButton; wait 2; screen").Split("scene: ");

        Assert.Contains("PlayerLives: 10", steps[1]);
        Assert.Contains("MessageText: Ann Lee sent you a heart! Send one back?", steps[1]);
        Assert.Contains("PlayerLives: 11", steps[2]);
        Assert.Contains("FriendName: Bob Stone", steps[3]);
    }

    [Fact]
    public void RoundHighScoreShowsOnTheLeaderboard()
    {
        DateTime today = DateTime.UtcNow.Date;
        // This is the key for the current week, the Sunday that starts it, since DayOfWeek counts
        // Sunday as 0. On a Wednesday (3) it steps back three days.
        string week = today.AddDays(-(int)today.DayOfWeek).ToString("yyyy-MM-dd");
        // GetTempFileName creates an empty file, which is overwritten with a score table keyed by
        // week and then by player id.
        string data = Path.GetTempFileName();
        File.WriteAllText(data, "{\"scores\":{\"" + week + "\":{\"p-ann\":{\"idPlayer\":\"p-ann\",\"facebookid\":\"f1\",\"playerName\":\"\","
            + "\"lastUpdatedOn\":\"2026-01-01T00:00:00Z\",\"score\":700,\"previousScore\":0,\"accountLevel\":3}}}}");
        using var player = new PlayerProcess().Write("facebook.json", "{\"loggedIn\":true," + Me.Substring(1) + ",\"friends\":{\"f1\":\"Ann Lee\"}}")
            .Write("playerData.json", "{\"playerAge\":18,\"playerId\":\"p-me\"}");
        player.environment["PLAYER_SERVER_DATA"] = data;
        // This overrides PlayerProcess's seed of 1, because Run applies the environment entries
        // after its fixed values.
        player.environment["PLAYER_SEED"] = "7";
        // --scene Gameplay starts straight in a round. The 72 second wait runs past the round's
        // timer before the result is confirmed.
        string output = player.Run("wait 6; shoot -4.5 0; wait 72; tap ConfirmButton; wait 5; "
            + "tap LeaderBoardButton; wait 2; screen", "--scene", "Gameplay");
        // Run waits for the process to exit, so the data file can be removed here.
        File.Delete(data);

        Assert.Contains("text Rank: 1\ntext Score: 9150", output);
        // The test expects the friend's name shortened to the first name and last initial, ranked
        // below the round's 9150 points.
        Assert.Contains("text Rank: 2\ntext PlayerName: Ann, L\ntext Score: 700", output);
    }

    // Last week's friends board: a player absent from it gets no reward; the second gets the second's, here asked for again
    // through the debug panel's Test Leaderboard.
    [Fact]
    public void WeeklyRewardGoesByLastWeeksRank()
    {
        DateTime today = DateTime.UtcNow.Date;
        // This is the Sunday seven days before the current week's start. On a Wednesday it steps
        // back 3 + 7 = 10 days.
        string lastWeek = today.AddDays(-7 - (int)today.DayOfWeek).ToString("yyyy-MM-dd");
        string ann = "{\"idPlayer\":\"p-ann\",\"facebookid\":\"f1\",\"playerName\":\"\",\"lastUpdatedOn\":\"2026-01-01T00:00:00Z\",\"score\":900,"
            + "\"previousScore\":0,\"accountLevel\":3}";
        // The player's own entry copies the friend's entry with its own ids and 700 points, which
        // is below 900, so it ranks second.
        string me = ann.Replace("p-ann", "p-me").Replace("f1", "me").Replace("900", "700");
        // The profile is left open so that each process appends its own fields. Only the second
        // process gets playerLastRewarded, set to today.
        string profile = "{\"playerAge\":18,\"playerLevel\":2,\"playerId\":\"p-me\",\"playerLastScored\":\"" + today.ToString("o") + "\"";
        string facebook = "{\"loggedIn\":true," + Me.Substring(1) + ",\"friends\":{\"f1\":\"Ann Lee\"}}";
        string data = Path.GetTempFileName();
        using var absent = new PlayerProcess().Write("facebook.json", facebook).Write("playerData.json", profile + "}");
        using var second = new PlayerProcess().Write("facebook.json", facebook)
            .Write("playerData.json", profile + ",\"playerLastRewarded\":\"" + today.ToString("o") + "\"}");
        // Both processes share one data file but run one after the other. The file is rewritten
        // between the two runs.
        absent.environment["PLAYER_SERVER_DATA"] = second.environment["PLAYER_SERVER_DATA"] = data;
        second.environment["PLAYER_DEBUG_PANELS"] = "1";
        // The first version of last week's board holds only the friend, so the player in the first
        // run is absent from it.
        File.WriteAllText(data, "{\"scores\":{\"" + lastWeek + "\":{\"p-ann\":" + ann + "}}}");
        string none = absent.Run("wait 2; tap StartButton; wait 5; screen");
        File.WriteAllText(data, "{\"scores\":{\"" + lastWeek + "\":{\"p-ann\":" + ann + ",\"p-me\":" + me + "}}}");
        // The second process's profile says it was rewarded today, so steps[1] is expected to show
        // no reward popup. The debug panel's TestLeaderboard asks again, and the second-place
        // reward of 5 shows in steps[2].
        string[] steps = second.Run("wait 2; tap StartButton; wait 5; screen; tap TestLeaderboard; wait 3; screen").Split("scene: ");
        File.Delete(data);

        // Level 2 showing confirms that the profile loaded, so the missing popup is not the result
        // of a failed load.
        Assert.Contains("LevelText: LV.2", none);
        Assert.DoesNotContain("BoxRewardPopup", none);
        Assert.DoesNotContain("BoxRewardPopup", steps[1]);
        Assert.Contains("NoBoxAmountAwardedText: + 5", steps[2]);
    }

    [Fact]
    public void SettingsLogsOutOfFacebook()
    {
        using var player = new PlayerProcess().Write("facebook.json", "{\"loggedIn\":true," + Me.Substring(1) + "}")
            .Write("playerData.json", "{\"playerAge\":18,\"playerLevel\":2}");
        // steps[1] is the settings screen while logged in, and steps[2] is the same screen after
        // FacebookButton logs out.
        string[] steps = player.Run("wait 2; tap StartButton; wait 3; tap SettingsButton; wait 1; screen; tap FacebookButton; wait 2; screen").Split("scene: ");

        Assert.Contains("LogOutText: Log out", steps[1]);
        Assert.Contains("ConnectText: Connect to Facebook", steps[2]);
    }

    [Fact]
    public void ProfileSavedInTheCloudLoadsOnAnotherDevice()
    {
        string data = Path.GetTempFileName();
        // Only the unique path is kept, so the shared server-data file does not exist before the
        // first run.
        File.Delete(data);
        // Only the first device gets the FB_INCENT_REWARD value of 25. When the second device
        // shows 25 gems, that value must come from the profile the first run saved to the shared
        // data.
        using var first = new PlayerProcess().Write("facebook.json", Me + "}").Write("swrve_resources.json", "{\"FB_INCENT_REWARD\":{\"FB_INCENT_REWARD\":25}}");
        using var second = new PlayerProcess().Write("facebook.json", Me + "}");
        first.environment["PLAYER_SERVER_DATA"] = second.environment["PLAYER_SERVER_DATA"] = data;
        // The first run confirms the Facebook connect popup, then enters a round, so that the
        // profile holding the reward is saved.
        first.Run(Gate + "tap FacebookButton; wait 3; tap ConfirmButton; wait 2; tap StartButton; wait 3; tap PlayGameButton; wait 1; tap ConfirmButton; wait 3");
        string output = second.Run(Gate + "tap FacebookButton; wait 3; tap StartButton; wait 3; screen");
        File.Delete(data);

        Assert.Contains("PlayerGems: 25", output);
    }

    // The content list's files, past an entry with missing data: the mission database and the language's texts.
    [Fact]
    public void DownloadedMissionDatabaseReplacesTheShippedOne()
    {
        // TOC.json and the files it names go in this folder, which reaches the player through
        // PLAYER_CONTENT_DIR.
        string content = Directory.CreateTempSubdirectory().FullName;
        string cdn = "https://cdn.gamecontent.example/games/emoji/en-us/content/prod/";
        // The Bad.json entry has no lastModifiedOn and no file beside it. The other two entries
        // are expected to load anyway.
        File.WriteAllText(Path.Combine(content, "TOC.json"), "{\"TOC\":[{\"CDNURL\":\"" + cdn + "Bad.json\",\"fileName\":\"Bad.json\"},"
            + "{\"CDNURL\":\"" + cdn + "MissionDatabase.json\",\"fileName\":\"MissionDatabase.json\",\"lastModifiedOn\":\"1700000000\"},"
            + "{\"CDNURL\":\"" + cdn + "English.json\",\"fileName\":\"English.json\",\"lastModifiedOn\":\"1700000000\"}]}");
        File.WriteAllText(Path.Combine(content, "English.json"), "{\"Collection_LevelText\":\"Lvl {0}\"}");
        // The mission database is written encrypted with StringEncryption.Encrypt, while
        // English.json stays plain. Its one CONTROL mission has a curve giving 15 at level 1, so
        // its ID template reads "Pop 15 green bubbles".
        File.WriteAllText(Path.Combine(content, "MissionDatabase.json"), StringEncryption.Encrypt("{\"weightModifier\":1,\"cohorts\":[{\"name\":\"CONTROL\",\"missions\":"
            + "[{\"ID\":\"Pop {0} green bubbles\",\"missionType\":0,\"requiredLevel\":1,\"maxLevelForWeightBoost\":3,\"weight\":10,\"charSelect\":3,\"color\":4,"
            + "\"curve\":[{\"level\":1,\"amount\":15}]}]},{\"name\":\"A\",\"missions\":[]}]}"));
        using var player = new PlayerProcess();
        player.environment["PLAYER_CONTENT_DIR"] = content;
        // This first run only waits. The assertions read the second run, so the files are expected
        // to be in use from the next start.
        player.Run("wait 3");
        string output = player.Run(Gate + "tap StartButton; wait 3; tap PlayGameButton; wait 1; screen");
        Directory.Delete(content, true);

        Assert.Contains("Mission1Text: Pop 15 green bubbles", output);
        // The level number is put into the "Lvl {0}" template from the downloaded English.json, in
        // place of the shipped text.
        Assert.Contains("LeftCharacterUnlockLevelText: Lvl 5", output);
    }

    [Fact]
    public void DeepLinkOpensTheGemShop()
    {
        using var player = new PlayerProcess();
        string output = player.Run(Gate + "tap StartButton; wait 3; deeplink showGemShop; wait 1; screen");

        Assert.Contains("popups: DimPopup(Clone), GemStorePopup(Clone)", output);
    }

    // The remote goodie-box and clock weights choose what the round's solo nodes become: here clocks only.
    [Fact]
    public void RemoteWeightsChooseTheRoundsGoodieBoxes()
    {
        using var player = new PlayerProcess().Write("swrve_resources.json", "{\"POWERUP_WEIGHTS\":{\"commonGoodieBox\":1,\"rareGoodieBox\":1,\"TimeExtender\":999}}")
            .Write("playerData.json", "{\"playerAge\":18,\"playerLevel\":2}");
        player.environment["PLAYER_SEED"] = "4";
        // Seed 4 fixes the board, so specific rows can be checked for the clock cells.
        string output = player.Run("wait 2; tap StartButton; wait 3; tap PlayGameButton; wait 1; tap ConfirmButton; wait 9; board");

        // With TimeExtender at 999 against 1 and 1, the solo positions in these rows are expected
        // to hold C.
        Assert.Contains("1001 |  y C g g y y y y C g .", output);
        Assert.Contains("1003 |  v v C r v v v v v C .", output);
    }

    [Fact]
    public void RemoteValueChangesThePriceShown()
    {
        // The HEART_LIMIT_INCREASE1_COST remote value of 300 is expected to replace the shipped
        // price in LimitText.
        using var player = new PlayerProcess().Write("swrve_resources.json", "{\"HEART_LIMIT_INCREASE1_COST\":{\"HEART_LIMIT_INCREASE1_COST\":300}}");
        string output = player.Run(Gate + "tap StartButton; wait 3; tap BuyLivesButton; wait 1; screen");

        Assert.Contains("LimitText: 300", output);
    }
}
