using Xunit;

public class EconomyTests
{
    private const string Map = "wait 2; tap StartButton; wait 3; ";

    [Fact]
    public void MissionSwappedAdvancedInARoundCompletedAndLevelsUp()
    {
        using var player = new PlayerProcess().Write("playerData.json", "{\"playerAge\":18,\"playerLevel\":2,\"completedMissions\":1,\"gems\":100}");
        player.environment["PLAYER_SEED"] = "7";
        string[] maps = player.Run(Map + "screen; tap Mission1Swap; wait 4; screen; tap PlayGameButton; wait 1; tap ConfirmButton; wait 9; "
            + "shoot -4.5 0; wait 70; tap ConfirmButton; wait 3; screen; wait 5; screen").Split("scene: ");

        Assert.Contains("Mission1Text: Play 2 rounds", maps[1]);
        Assert.Contains("PlayerGems: 70", maps[2]);
        Assert.Contains("Mission2Text: Score 1500 points in one game", maps[2]);
        Assert.Contains("Mission1Count: 20500/1500", maps[3]);
        Assert.Contains("UnlockText: Score bonus x1.15", maps[4]);
        Assert.Contains("LevelText: LV.3", maps[4]);
    }

    // An emoji bubble popped in a round flies in on the world map and counts in the collection.
    [Fact]
    public void EmojiRescuedInARoundAppearsInTheCollection()
    {
        using var player = new PlayerProcess().Write("playerData.json", "{\"playerLevel\":2,\"hearts\":10,\"playerAge\":18}");
        player.environment["PLAYER_SEED"] = "12";
        string[] steps = player.Run(Map + "tap PlayGameButton; wait 1; tap ConfirmButton; wait 9; board; shoot -3.6 0; wait 3; board; screen; wait 77; "
            + "tap ConfirmButton; wait 11; screen; tap CollectionButton; wait 3; screen").Split("scene: ");

        Assert.Contains("1003 |  y y E r", steps[0]);
        Assert.Contains("1003 |  y y . r", steps[0]);
        Assert.Contains("EmojiText: 1", steps[1]);
        Assert.Contains("NumberOfEmojiSavedText: 1", steps[2]);
        Assert.Contains("CollectionStatus: 1 / 29", steps[3]);
    }

    // Rescues past a collected emoji's need (10 of 1) pay a coin each, once: 100 coins, the daily gift's 100 and 9.
    [Fact]
    public void ExtraRescuesOfACollectedEmojiPayTheirCoinsOnce()
    {
        using var player = new PlayerProcess().Write("playerData.json",
            "{\"playerLevel\":2,\"playerAge\":18,\"coins\":100,\"emojiSavedData\":[{\"Id\":0,\"AmountRescued\":10,\"ProgressBar\":10}]}");
        string output = player.Run(Map + "tap CollectionButton; wait 8; screen");

        Assert.Contains("PlayerCoins: 209", output);
    }

    [Fact]
    public void HeartsBoughtWithGems()
    {
        using var player = new PlayerProcess().Write("playerData.json", "{\"playerAge\":18,\"gems\":100,\"hearts\":2}");
        string output = player.Run(Map + "tap BuyLivesButton; wait 1; tap ConfirmButton; wait 2; screen");

        Assert.Contains("PlayerLives: 7", output);
        Assert.Contains("PlayerGems: 70", output);
    }

    // A round that times out just short of the high score offers a second chance for gems: half the round-extend time (10 s), added once.
    [Fact]
    public void SecondChanceBoughtAddsItsTimeOnce()
    {
        using var player = new PlayerProcess().Write("playerData.json", "{\"playerAge\":18,\"playerLevel\":2,\"gems\":100,\"highestScore\":9000}");
        player.environment["PLAYER_SEED"] = "7";
        string[] steps = player.Run(Map + "tap PlayGameButton; wait 1; tap ConfirmButton; wait 9; shoot -4.5 0; wait 61; screen; tap ConfirmButton; wait 1; screen")
            .Split("scene: ");

        Assert.Contains("SecondChancePopup", steps[1]);
        Assert.Contains("TimerText: Time Left: 3.98", steps[2]);
    }

    [Fact]
    public void GemPackPurchaseIsNotPaid()
    {
        using var player = new PlayerProcess().Write("playerData.json", "{\"playerAge\":18,\"gems\":5}");
        string output = player.Run(Map + "tap PurchaseGemsBtn; wait 1; tap BuyGemPack1; wait 2; screen");

        Assert.Contains("GenericFailPopup", output);
        Assert.Contains("TitleText: Purchase failed", output);
        Assert.Contains("PlayerGems: 5", output);
    }

    // Extra time, super fill and rainbow queue bought: the round starts longer, with the super and the rainbows in the queue.
    [Fact]
    public void BoosterCostsItsPriceAndShowsInTheRound()
    {
        using var player = new PlayerProcess().Write("playerData.json", "{\"playerAge\":18,\"playerLevel\":2,\"coins\":4000}");
        string output = player.Run(Map + "tap PlayGameButton; wait 1; tap ExtraTimeBooster; tap SuperFillBooster; tap RainbowQueueBooster; wait 3; screen; "
            + "tap ConfirmButton; wait 9; screen; board");

        Assert.Contains("PlayerCoins: 600", output);
        Assert.Contains("TimerText: Time Left: 69.00", output);
        Assert.Contains("queue S R R R R ", output);
    }

    // A gold box of 3 coins shows on the tally beside the emoji, and pays 3 coins on the map.
    [Fact]
    public void GoldBoxShowsOnTheTallyAndPaysItsCoinsOnce()
    {
        using var player = new PlayerProcess().Write("playerData.json", "{\"playerLevel\":2,\"hearts\":10,\"playerAge\":18}");
        player.environment["PLAYER_SEED"] = "22";
        string[] steps = player.Run(Map + "tap PlayGameButton; wait 1; tap ConfirmButton; wait 9; shoot -3.6 0; wait 3; shoot 3.6 0; wait 3; "
            + "shoot -2 0; wait 80; screen; tap ConfirmButton; wait 12; screen").Split("scene: ");

        Assert.Contains("EmojiSavedCountText: x1\ntext EmojiSavedCountText: x3", steps[1]);
        Assert.Contains("PlayerCoins: 103", steps[2]);
    }

    // At player level 5 Gene's page of the collection unlocks Gene, who can then be chosen for a round.
    [Fact]
    public void GeneUnlocksInTheCollectionAndIsChosenAtLevelFive()
    {
        using var player = new PlayerProcess().Write("playerData.json", "{\"playerLevel\":5,\"playerAge\":18}");
        string output = player.Run(Map + "tap CollectionButton; wait 3; tap ScrollRightButton; wait 2; tap ScrollRightButton; wait 2; "
            + "tap ScrollRightButton; wait 2; screen; tap ConfirmButton; wait 2; tap HomeButton; wait 4; tap PlayGameButton; wait 1; "
            + "tap LeftCharacterSelectButton; wait 1; screen");

        Assert.Contains("UnlockText: Gene joins the team!", output);
        Assert.Contains("TooltipText: Gene's super splits into a spray of bubbles.", output);
    }

    // The pause popup is a settings popup too: resumed, the round's timer runs again.
    [Fact]
    public void MusicTurnedOffIsKeptAfterARestartAndARoundPausedResumes()
    {
        using var player = new PlayerProcess().Write("playerData.json", "{\"playerAge\":18,\"playerLevel\":2}");
        player.Run(Map + "tap SettingsButton; wait 1; tap BgmToggle; wait 1");
        string output = player.Run(Map + "tap SettingsButton; wait 1; screen; tap CloseButton; wait 1; tap PlayGameButton; wait 1; tap ConfirmButton; "
            + "wait 9; tap PauseButton; wait 1; tap ResumeButton; wait 1; screen");

        Assert.Contains("BgmToggle: off", output);
        Assert.Contains("SfxToggle: on", output);
        Assert.Contains("popups: GameplayHUD(Clone)\ntext EmojiText: 0\ntext TimerText: Time Left: 57.98", output);
    }
}
