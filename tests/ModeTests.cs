using System.Linq;
using Xunit;

// Levels of each game mode made as a designer does and test-played from the level editor: a round that ends comes back to the editor.
public class ModeTests
{
    private const string Challenge = ",\"GameMode\":\"Challenge_Mode\"";

    private static string Release(string ghost)
    {
        string entry = "{\"throwsInBetween\":1,\"leftReleaseGhost\":\"NONE\",\"centerReleaseGhost\":\"" + ghost + "\",\"rightReleaseGhost\":\"NONE\"}";
        return ",\"GameMode\":\"Championship\",\"GhostReleaseSettings\":[" + string.Join(",", Enumerable.Repeat(entry, 10)) + "]";
    }

    [Fact]
    public void ChallengeIsWonByClearingItsBubbles()
    {
        string output = Levels.TestPlay(Levels.File(Challenge, ". . . . y y y . . . 3", ". . . . g g"),
            "shoot 0 6.5; wait 3; board; shoot 2 -7.3; wait 1; shoot 0.5 7.5; wait 1; board; wait 3; screen");

        // The win pops what is left (the colourless bubble) before the result, then the editor.
        Assert.Contains("score 200, shots 99, queue g y g y\nscene: LevelEditor", output);
    }

    [Fact]
    public void ChallengeIsLostWhenItsTimeRunsOut()
    {
        string[] steps = Levels.TestPlay(Levels.File(Challenge, ". . . . y y y . . . 3", ". . . . g g"), "wait 52; board; screen; wait 8; screen").Split("scene: ");

        Assert.Contains("   0 | . . . . y y y . . . C", steps[0]);
        Assert.Contains("TimerText: Time Left: 4.48", steps[1]);
        Assert.StartsWith("LevelEditor", steps[2]);
    }

    [Fact]
    public void ChampionshipGhostsStealAreHitAndSegmentsLoadToTheWin()
    {
        string[] rows = new[] { ". . . . . . . . y y y", ". . . . . . . . . 8" }.Concat(Enumerable.Repeat(".", 8)).Concat(new[] { "r r r", ". 8" }).ToArray();
        string output = Levels.TestPlay(Levels.File(Release("inky"), rows),
            "shoot 0 8; wait 3; board; shoot -0.5 7.4; wait 3; shoot -0.5 5.7; wait 3; shoot 0 4.8; wait 3; shoot 0.1 3.1; wait 5; "
            + "shoot 0.5 2.2; wait 5; shoot 0.5 0.5; wait 5; board; shoot -2.5 7.4; wait 6; board; shoot 3.5 7.4; wait 6; screen");

        Assert.Contains("score 0, shots 99, queue r r r r r\n   0 | r r r . I", output);
        Assert.Contains("   1 |  . C . . I", output);
        Assert.Contains("  10 | . . . . . . I", output);
        Assert.Contains("score 1950, shots 99, queue r r r r\n   0 | . . . . I . . . y y y", output);
        Assert.Contains("scene: LevelEditor", output);

        rows[10] = "r r r . . . . . b b b";
        output = Levels.TestPlay(Levels.File(Release("inky"), rows), "shoot 0 8; wait 3; shoot -0.5 7.4; wait 3; board; shoot -0.5 5.7; wait 1; board; screen");
        Assert.Contains("score 50, shots 99, queue b r b b r", output);
        Assert.Contains("   3 |  . . . . I", output);
        Assert.Contains("score 125, shots 99, queue r b b r r\n   0 | r r r . I", output);
        Assert.Contains("ghostRegenerate", output);
    }

    [Fact]
    public void GhostAttackDropsWhatIsLeftHangingAndWins()
    {
        string output = Levels.TestPlay(Levels.File(",\"GameMode\":\"Ghost_Attack\"", "r r . . . . . . b b b", ". y . . . . . . . g", ". . y", ". 8"),
            "shoot -5 6; wait 1; board; wait 4; board; wait 4; screen");

        Assert.Contains("   2 | . . y", output);
        Assert.Contains("score 75, shots 99, queue r y b g\n   0 | . . . . . . . . b b b \n   1 |  . . . . . . . . . g . \n", output);
        Assert.Contains("score 3250, shots 99, queue \nscene: LevelEditor", output);
    }

    [Fact]
    public void DroppedBubblesScoreInThePachinkoZones()
    {
        string output = Levels.TestPlay(Levels.File("", "r r . . . . . . b b b", ". y . . . . . . . g", ". . y"), "shoot -5 6; wait 1; board; wait 4; board");

        Assert.Contains("score 25, shots 99, queue r y b g\n", output);
        Assert.Contains("score 1050, shots 99", output);
    }
}
