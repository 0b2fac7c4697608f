/*
 * Each test builds a level with Levels.File, appending a settings fragment that picks the game
 * mode, then test-plays it through Levels.TestPlay with a script of shots, waits and dumps. Board
 * dumps are checked by score, shot count, queue and rows, and rounds that end are checked with
 * Levels.AssertResult. Release supplies the Championship settings the ghost tests use.
 */
using System.Linq;
using Xunit;

// Levels of each game mode made as a designer does and test-played from the level editor: a round that ends, won or lost, shows
// the result popup of its mode, whose confirm comes back to the editor.
public class ModeTests
{
    /// <summary>
    /// Levels.File appends this right after the bubbles array, hence the leading comma.
    /// </summary>
    private const string Challenge = ",\"GameMode\":\"Challenge_Mode\"";

    private static string Release(string ghost)
    {
        // Only the centre slot releases a ghost, with one throw between releases.
        string entry = "{\"throwsInBetween\":1,\"leftReleaseGhost\":\"NONE\",\"centerReleaseGhost\":\"" + ghost + "\",\"rightReleaseGhost\":\"NONE\"}";
        // Ten identical release entries, joined into the GhostReleaseSettings array.
        return ",\"GameMode\":\"Championship\",\"GhostReleaseSettings\":[" + string.Join(",", Enumerable.Repeat(entry, 10)) + "]";
    }

    [Fact]
    public void ChallengeIsWonByClearingItsBubbles()
    {
        // The cell "3" is not a colour letter, so Levels.File writes it as bubble type 3, which
        // the board shows as C.
        string output = Levels.TestPlay(Levels.File(Challenge, ". . . . y y y . . . 3", ". . . . g g"),
            "shoot 1.6 7.3; wait 1; board; wait 7; board; " + Levels.Confirm);

        Assert.Contains("score 25, shots 99, queue y g g y\n   0 | . . . . . . . . . . C", output);
        // The win pops what is left (the colourless bubble) before the result.
        Assert.Contains("score 1500, shots 99, queue \nscene: Gameplay", output);
        // The tally formats the score with a thousands separator, 1,500, unlike the board's 1500.
        Levels.AssertResult(output, "Challenge", "1,500");
    }

    [Fact]
    public void ChallengeIsLostWhenItsTimeRunsOut()
    {
        // The screen after 52 seconds shows 4.48 s left; the further 20 seconds end the round with
        // its first-shot-free score of 25.
        string output = Levels.TestPlay(Levels.File(Challenge, ". . . . y y y . . . 3", ". . . . g g"), "wait 52; board; screen; wait 20; " + Levels.Confirm);

        Assert.Contains("   0 | . . . . y y y . . . C", output);
        Assert.Contains("TimerText: Time Left: 4.48", output);
        Levels.AssertResult(output, "Challenge", "25");
    }

    // A swap while the Challenge's queue is down to two bubbles.
    [Fact]
    public void ChallengeSwapsAShortQueue()
    {
        string output = Levels.TestPlay(Levels.File(Challenge, ". . . . y y y . . . 3", ". . . . g g"),
            "shoot 1.6 7.3; wait 1; shoot -2 5; wait 2; shoot -3 5; wait 2; board; key Space; wait 1; board");

        Assert.Contains("score 725, shots 99, queue g y\n", output);
        Assert.Contains("score 775, shots 99, queue y g y g y\n", output);
    }

    [Fact]
    public void ChampionshipGhostsStealAreHitAndSegmentsLoadToTheWin()
    {
        // Twelve rows: two at the top, eight empty, then "r r r" at index 10 and a type-8 cell at
        // index 11.
        string[] rows = new[] { ". . . . . . . . y y y", ". . . . . . . . . 8" }.Concat(Enumerable.Repeat(".", 8)).Concat(new[] { "r r r", ". 8" }).ToArray();
        string output = Levels.TestPlay(Levels.File(Release("inky"), rows),
            "shoot 0 8; wait 3; board; shoot -0.5 7.4; wait 3; shoot -0.5 5.7; wait 3; shoot 0 4.8; wait 3; shoot 0.1 3.1; wait 5; "
            + "shoot 0.5 2.2; wait 5; shoot 0.5 0.5; wait 5; board; shoot -2.5 7.4; wait 6; board; shoot 3.5 7.4; wait 6; " + Levels.Confirm);

        Assert.Contains("score 0, shots 99, queue r r r r r\n   0 | r r r . . I", output);
        Assert.Contains("   1 |  . C . . I", output);
        Assert.Contains("  10 | . . . . . . I", output);
        Assert.Contains("score 1100, shots 99, queue r r r r\n   0 | . . . . I . . . y y y", output);
        Levels.AssertResult(output, "Championship", "2,025");

        // The second play adds blue bubbles to row 10 and replays the first two shots.
        rows[10] = "r r r . . . . . b b b";
        // The screen half a second after the second shot is meant to catch the ghost regenerating.
        output = Levels.TestPlay(Levels.File(Release("inky"), rows), "shoot 0 8; wait 3; board; shoot -0.5 7.4; wait 0.5; screen; wait 2.5; board");
        Assert.Contains("score 25, shots 99, queue b b r r b\n   0 | r r r . . . . . b b b \n   1 |  . C . . I", output);
        Assert.Contains("ghostRegenerate", output);
        Assert.Contains("score 100, shots 99, queue b r r b r\n   0 | r r r . I", output);
    }

    [Fact]
    public void GhostAttackDropsWhatIsLeftHangingAndWins()
    {
        // Ghost_Attack has no helper, so its settings fragment is written inline.
        string output = Levels.TestPlay(Levels.File(",\"GameMode\":\"Ghost_Attack\"", "g g . . . . . . b b b", ". y . . . . . . . r", ". . y", ". 8"),
            "shoot -5 6; wait 1; board; wait 8; " + Levels.Confirm);

        Assert.Contains("   2 | . . y", output);
        Assert.Contains("score 75, shots 99, queue y b b g\n   0 | . . . . . . . . b b b \n   1 |  . . . . . . . . . r . \n", output);
        Levels.AssertResult(output, "Ghost Attack", "2,950");
    }

    [Fact]
    public void DroppedBubblesScoreInThePachinkoZones()
    {
        // Empty settings add no GameMode key to the file.
        string output = Levels.TestPlay(Levels.File("", "g g . . . . . . b b b", ". y . . . . . . . r", ". . y"), "shoot -5 6; wait 1; board; wait 4; board");

        Assert.Contains("score 25, shots 99, queue y b b g\n", output);
        // From 25 after the shot to 675 once the dropped bubbles land, 650 earned by the drops.
        Assert.Contains("score 675, shots 99", output);
    }
}
