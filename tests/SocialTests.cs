using System;
using System.IO;
using Xunit;

public class SocialTests
{
    private const string Gate = "wait 2; tap Key1; tap Key8; tap CloseButton; wait 1; ";
    private const string Me = "{\"id\":\"me\",\"name\":\"Mia Player\"";

    [Fact]
    public void FacebookShowsFriendsAndAFriendsHeartIsAccepted()
    {
        using var player = new PlayerProcess().Write("facebook.json", Me + ",\"friends\":{\"f1\":\"Ann Lee\",\"f2\":\"Bob Stone\"},"
            + "\"requests\":[{\"id\":\"r1\",\"from\":\"f1\",\"to\":\"me\",\"data\":\"SentLife\",\"message\":\"A heart for you\"}]}");
        string[] steps = player.Run(Gate + "tap FacebookButton; wait 3; tap StartButton; wait 3; tap MailButton; wait 1; screen; "
            + "tap AcceptButton; wait 1; screen; tap SendLivesButton; wait 2; screen").Split("scene: ");

        Assert.Contains("PlayerLives: 10", steps[1]);
        Assert.Contains("MessageText: Ann Lee", steps[1]);
        Assert.Contains("PlayerLives: 11", steps[2]);
        Assert.Contains("FriendName: Bob Stone", steps[3]);
    }

    [Fact]
    public void RoundHighScoreShowsOnTheLeaderboard()
    {
        DateTime today = DateTime.UtcNow.Date;
        string week = today.AddDays(-(int)today.DayOfWeek).ToString("yyyy-MM-dd");
        string data = Path.GetTempFileName();
        File.WriteAllText(data, "{\"scores\":{\"" + week + "\":{\"p-ann\":{\"idPlayer\":\"p-ann\",\"facebookid\":\"f1\",\"playerName\":\"\","
            + "\"lastUpdatedOn\":\"2026-01-01T00:00:00Z\",\"score\":700,\"previousScore\":0,\"accountLevel\":3}}}}");
        using var player = new PlayerProcess().Write("facebook.json", "{\"loggedIn\":true," + Me.Substring(1) + ",\"friends\":{\"f1\":\"Ann Lee\"}}")
            .Write("playerData.json", "{\"playerAge\":18,\"playerId\":\"p-me\"}");
        player.environment["PLAYER_SERVER_DATA"] = data;
        player.environment["PLAYER_SEED"] = "7";
        string output = player.Run("wait 6; shoot -4.5 0; wait 72; tap ConfirmButton; wait 5; "
            + "tap LeaderBoardButton; wait 2; screen", "--scene", "Gameplay");
        File.Delete(data);

        Assert.Contains("text Rank: 1\ntext Score: 9175", output);
        Assert.Contains("text Rank: 2\ntext PlayerName: Ann, L\ntext Score: 700", output);
    }

    [Fact]
    public void ProfileSavedInTheCloudLoadsOnAnotherDevice()
    {
        string data = Path.GetTempFileName();
        File.Delete(data);
        using var first = new PlayerProcess().Write("facebook.json", Me + "}").Write("swrve_resources.json", "{\"FB_INCENT_REWARD\":{\"FB_INCENT_REWARD\":25}}");
        using var second = new PlayerProcess().Write("facebook.json", Me + "}");
        first.environment["PLAYER_SERVER_DATA"] = second.environment["PLAYER_SERVER_DATA"] = data;
        first.Run(Gate + "tap FacebookButton; wait 3; tap ConfirmButton; wait 2; tap StartButton; wait 3; tap PlayGameButton; wait 1; tap ConfirmButton; wait 3");
        string output = second.Run(Gate + "tap FacebookButton; wait 3; tap StartButton; wait 3; screen");
        File.Delete(data);

        Assert.Contains("PlayerGems: 25", output);
    }

    [Fact]
    public void DownloadedMissionDatabaseReplacesTheShippedOne()
    {
        string content = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(content, "TOC.json"), "{\"TOC\":[{\"CDNURL\":\"https://cdn.gamecontent.example/games/emoji/en-us/content/prod/MissionDatabase.json\","
            + "\"fileName\":\"MissionDatabase.json\",\"lastModifiedOn\":\"1700000000\"}]}");
        File.WriteAllText(Path.Combine(content, "MissionDatabase.json"), StringEncryption.Encrypt("{\"weightModifier\":1,\"cohorts\":[{\"name\":\"CONTROL\",\"missions\":"
            + "[{\"ID\":\"Pop {0} green bubbles\",\"missionType\":0,\"requiredLevel\":1,\"maxLevelForWeightBoost\":3,\"weight\":10,\"charSelect\":3,\"color\":4,"
            + "\"curve\":[{\"level\":1,\"amount\":15}]}]},{\"name\":\"A\",\"missions\":[]}]}"));
        using var player = new PlayerProcess();
        player.environment["PLAYER_CONTENT_DIR"] = content;
        player.Run("wait 3");
        string output = player.Run(Gate + "tap StartButton; wait 3; screen");
        Directory.Delete(content, true);

        Assert.Contains("Mission1Text: Pop 15 green bubbles", output);
    }

    [Fact]
    public void DeepLinkOpensTheGemShop()
    {
        using var player = new PlayerProcess();
        string output = player.Run(Gate + "tap StartButton; wait 3; deeplink showGemShop; wait 1; screen");

        Assert.Contains("popups: DimPopup(Clone), GemStorePopup(Clone)", output);
    }

    [Fact]
    public void RemoteValueChangesThePriceShown()
    {
        using var player = new PlayerProcess().Write("swrve_resources.json", "{\"HEART_LIMIT_INCREASE1_COST\":{\"HEART_LIMIT_INCREASE1_COST\":300}}");
        string output = player.Run(Gate + "tap StartButton; wait 3; tap BuyLivesButton; wait 1; screen");

        Assert.Contains("LimitText: 300", output);
    }
}
