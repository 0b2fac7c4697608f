using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    // A player past the tutorial (level 2, no age yet): age gate, title, world map, level info, a timed round (a pop that charges
    // the super, a swap) played to the tally, back on the map with a heart spent and the high score saved and posted (the profile
    // gets the device's player id); then a second run.
    [Fact]
    public void PlayerPlaysATimedRoundAndComesBackToTheMap()
    {
        // No playerAge, so the age gate appears; closing it before an age is entered leaves it up,
        // as steps[1] shows.
        using var player = new PlayerProcess().Write("playerData.json", "{\"playerLevel\":2,\"hearts\":10}");
        player.environment["PLAYER_SEED"] = "7";
        string output = player.Run("wait 2; tap CloseButton; screen; tap Key1; tap Key8; tap CloseButton; wait 1; screen; "
            + "tap StartButton; wait 3; screen; tap PlayGameButton; wait 1; screen; tap ConfirmButton; wait 9; screen; board; "
            + "shoot -4.5 0; wait 3; board; key Space; wait 1; board; wait 60; screen; wait 5; screen; tap ConfirmButton; wait 5; screen; "
            + "tap LeaderBoardButton; wait 2; screen");
        // Board dumps carry no "scene: ", so they fall into the screen dumped before them.
        string[] steps = output.Split("scene: ");

        Assert.Contains("popups: AgeGatePopup", steps[1]);
        Assert.Contains("buttons: StartButton", steps[2]);
        Assert.Contains("text PlayerLives: 10", steps[3]);
        Assert.Contains("popups: LevelInfoPopup", steps[4]);
        Assert.Contains("Gameplay", steps[5]);
        Assert.Contains("TimerText: Time Left: 59.00", steps[5]);
        Assert.Contains("score 0, shots 99, queue r r p v r\n", steps[5]);
        Assert.Contains("1003 |  r r r r p r v r r r .", steps[5]);
        // The pop fills the super meter: S heads the queue.
        Assert.Contains("score 8425, shots 99, queue S r p v r y\n", steps[5]);
        Assert.Contains("1003 |  . . . . p r v r r r .", steps[5]);
        // Space swaps, moving the super off the head.
        Assert.Contains("score 8425, shots 99, queue r p v S r y\n", steps[5]);
        Assert.Contains("Bonus mode!", steps[6]);
        Assert.Contains("popups: DimPopup(Clone), EmojiWinPopup(Clone)", steps[7]);
        Assert.Contains("text PlayerLives: 9", steps[8]);
        // Five digits with no leading zero: at least 10000.
        Assert.Matches("\"highestScore\": [1-9][0-9]{4}", File.ReadAllText(Path.Combine(player.dataDir, "playerData.json")));
        Assert.Matches("text Rank: 1\ntext Score: [1-9][0-9]{4}", steps[9]);

        // Same data folder, so the saved age and the spent heart carry over.
        string again = player.Run("wait 2; screen; tap StartButton; wait 3; screen");
        Assert.DoesNotContain("AgeGatePopup", again);
        Assert.Contains("text PlayerLives: 9", again);
    }

    // The launcher aims again for a shot at the point of the last one, so both shots fire.
    [Fact]
    public void TwoShotsAtOnePointBothFire()
    {
        string output = Levels.TestPlay(Levels.File("", ". . . . y y y", ". . . . g g", ". . . . b b b"), "shoot -3 5.7; wait 3; shoot -3 5.7; wait 3; board");

        // Both shots landed: y sits in column 1 on rows 0 and 1.
        Assert.Contains("score 0, shots 99, queue b b g y b\n   0 | . y . . y y y . . . . \n   1 |  . y . . g g", output);
    }
}
