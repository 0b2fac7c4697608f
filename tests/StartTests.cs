using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    // A new player: age gate, title, world map, level info, a timed round played to the tally, back on the map; then a second run.
    [Fact]
    public void NewPlayerPlaysATimedRoundAndComesBackToTheMap()
    {
        using var player = new PlayerProcess();
        string output = player.Run("wait 2; tap CloseButton; screen; tap Key1; tap Key8; tap CloseButton; wait 1; screen; "
            + "tap StartButton; wait 3; screen; tap PlayGameButton; wait 1; screen; tap ConfirmButton; wait 6; screen; board; "
            + "shoot -4 0; wait 2; board; key Space; wait 1; board; wait 60; screen; wait 10; screen; tap ConfirmButton; wait 5; screen");
        string[] steps = output.Split("scene: ");

        Assert.Contains("popups: AgeGatePopup", steps[1]);
        Assert.Contains("buttons: StartButton", steps[2]);
        Assert.Contains("text PlayerLives: 10", steps[3]);
        Assert.Contains("popups: LevelInfoPopup", steps[4]);
        Assert.Contains("Gameplay", steps[5]);
        Assert.Contains("TimerText: Time Left: 58.50", steps[5]);
        Assert.Contains("score 0, shots 99, queue p y r r y\n", steps[5]);
        Assert.Contains("1003 |  p p p p y y y", steps[5]);
        Assert.Contains("score 925, shots 99, queue y r r y y\n", steps[5]);
        Assert.Contains("1003 |  . . . . y y y", steps[5]);
        Assert.Contains("queue r r y y y\n", steps[5]);
        Assert.Contains("Bonus mode!", steps[6]);
        Assert.Contains("popups: DimPopup(Clone), EmojiWinPopup(Clone)", steps[7]);
        Assert.Contains("text PlayerLives: 9", steps[8]);
        Assert.Contains("\"highestScore\": 925", File.ReadAllText(Path.Combine(player.dataDir, "playerData.json")));

        string again = player.Run("wait 2; screen; tap StartButton; wait 3; screen");
        Assert.DoesNotContain("AgeGatePopup", again);
        Assert.Contains("text PlayerLives: 9", again);
    }
}
