using Xunit;

public class EconomyTests
{
    private const string Map = "wait 2; tap StartButton; wait 3; ";

    [Fact]
    public void MissionSwappedAdvancedInARoundCompletedAndLevelsUp()
    {
        using var player = new PlayerProcess().Write("playerData.json", "{\"playerAge\":18,\"playerLevel\":2,\"completedMissions\":1,\"gems\":100}");
        string[] maps = player.Run(Map + "screen; tap Mission1Swap; wait 4; screen; tap PlayGameButton; wait 1; tap ConfirmButton; wait 9; "
            + "shoot -4 0; wait 2; shoot -3 0; wait 2; shoot -4.5 0; wait 2; shoot 4 0; wait 2; key Space; wait 1; key Space; wait 1; key Space; wait 1; "
            + "shoot 0 0; wait 63; tap ConfirmButton; wait 3; screen; wait 5; screen").Split("scene: ");

        Assert.Contains("Mission1Text: Use your super 1 times", maps[1]);
        Assert.Contains("PlayerGems: 70", maps[2]);
        Assert.Contains("Mission2Text: Score 1500 points in one game", maps[2]);
        Assert.Contains("Mission1Count: 5000/1500", maps[3]);
        Assert.Contains("UnlockText: Score bonus x1.15", maps[4]);
        Assert.Contains("LevelText: LV.3", maps[4]);
    }

    [Fact]
    public void CollectionShowsTheRescuedEmojis()
    {
        using var player = new PlayerProcess().Write("playerData.json", "{\"playerAge\":18,\"emojiSavedData\":[{\"Id\":0,\"AmountRescued\":1},{\"Id\":3,\"AmountRescued\":1}]}");
        string output = player.Run(Map + "tap CollectionButton; wait 3; screen");

        Assert.Contains("CollectionStatus: 2 / 29", output);
    }

    [Fact]
    public void HeartsBoughtWithGems()
    {
        using var player = new PlayerProcess().Write("playerData.json", "{\"playerAge\":18,\"gems\":100,\"hearts\":2}");
        string output = player.Run(Map + "tap BuyLivesButton; wait 1; tap ConfirmButton; wait 2; screen");

        Assert.Contains("PlayerLives: 7", output);
        Assert.Contains("PlayerGems: 70", output);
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

    [Fact]
    public void BoosterCostsItsPriceAndShowsInTheRound()
    {
        using var player = new PlayerProcess().Write("playerData.json", "{\"playerAge\":18,\"playerLevel\":2,\"coins\":1000}");
        string output = player.Run(Map + "tap PlayGameButton; wait 1; tap ExtraTimeBooster; wait 1; screen; tap ConfirmButton; wait 9; screen");

        Assert.Contains("PlayerCoins: 500", output);
        Assert.Contains("TimerText: Time Left: 69.00", output);
    }

    [Fact]
    public void MusicTurnedOffIsKeptAfterARestart()
    {
        using var player = new PlayerProcess().Write("playerData.json", "{\"playerAge\":18}");
        player.Run(Map + "tap SettingsButton; wait 1; tap BgmToggle; wait 1");
        string output = player.Run(Map + "tap SettingsButton; wait 1; screen");

        Assert.Contains("BgmToggle: off", output);
        Assert.Contains("SfxToggle: on", output);
    }
}
