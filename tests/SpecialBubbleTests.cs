/*
 * Each test builds a small level with Levels.File from rows of cells and plays it with
 * Levels.TestPlay using a script of shots and waits. It then checks the printed board rows and
 * score lines. A number in a row places a special bubble, which the board prints as a letter, for
 * example 15 as R and 80 as E.
 */
using Xunit;

public class SpecialBubbleTests
{
    [Fact]
    public void RocketClearsItsColumn()
    {
        // The 15 in row 2 is expected to print as R. A shot at 0.5 5.7 lands on the rocket, and
        // the final board has row 0's middle y removed, a score of 1000 and one bubble fewer in
        // the queue.
        string output = Levels.TestPlay(Levels.File("", ". . . . y y y", ". . . . g g", ". . . . b 15 b"), "shoot 0.5 5.7; wait 3; board");

        Assert.Contains("queue y y b b g\n   0 | . . . . y y y", output);
        Assert.Contains("   2 | . . . . b R b", output);
        Assert.EndsWith("score 1000, shots 99, queue y b b g\n   0 | . . . . y . y . . . . \n", output);
    }

    [Fact]
    public void MorphChangesColourAtEachTurnEnd()
    {
        string output = Levels.TestPlay(Levels.File("", "g b g b g b g b g b g", "y p y p y p y p y p", "b v b 25 b v b 27 b v b"),
            "shoot 0.5 5.7; wait 3; board; shoot -3 5.7; wait 3; board");
        // Splitting on "score " puts the printed boards at indexes 1 to 3. Across them, the morph
        // cell written as 27 is expected to show y, then v, then g, while the cell written as 25
        // stays V.
        string[] boards = output.Split("score ");

        Assert.Contains("   2 | b v b V b v b y b v b", boards[1]);
        Assert.Contains("   2 | b v b V b v b v b v b", boards[2]);
        Assert.Contains("   2 | b v b V b v b g b v b", boards[3]);
    }

    [Fact]
    public void EmojiBubbleIsCollected()
    {
        // The emoji counter is expected to go from 0 to 1 once the shot pops the E cell.
        string output = Levels.TestPlay(Levels.File("", ". . . . y 80 y"), "screen; shoot 0.5 7.43; wait 3; board; screen");

        Assert.Contains("   0 | . . . . y E y", output);
        Assert.Contains("text EmojiText: 0", output);
        Assert.Contains("   0 | . . . . y . y", output);
        Assert.Contains("text EmojiText: 1", output);
    }

    [Fact]
    public void SuperFillBubbleFillsTheSuperMeter()
    {
        string output = Levels.TestPlay(Levels.File("", ". . . . y y 40", ". . . . g g"), "shoot 1.6 7.3; wait 3; board");

        // After popping the y pair next to the 40 cell, the queue is expected to start with S, the
        // super.
        Assert.Contains("score 25, shots 99, queue S y g g y y\n", output);
    }

    [Fact]
    public void FullSuperMeterPutsTheSuperInTheQueueAndItsShotClearsItsPattern()
    {
        using var player = new PlayerProcess().Write("playerData.json", "{\"playerLevel\":2,\"playerAge\":18}");
        player.environment["PLAYER_SEED"] = "7";
        // Level 2 with seed 7 gives a known queue. The shot at -4.5 0 fills the super meter, and
        // the shot at 2 0 fires the super, clearing the cells around B in rows 1002 and 1003.
        string[] boards = player.Run("wait 2; tap StartButton; wait 3; tap PlayGameButton; wait 1; tap ConfirmButton; wait 9; "
            + "board; shoot -4.5 0; wait 3; board; shoot 2 0; wait 3; board").Split("score ");

        Assert.Contains("queue r r p v r\n", boards[1]);
        Assert.Contains("queue S r p v r y\n", boards[2]);
        Assert.Contains("1002 | . . . . y B r r r r r \n1003 |  . . . . p r v r r r .", boards[2]);
        Assert.Contains("1002 | . . . . y B . . . r r \n1003 |  . . . . p . . . . r .", boards[3]);
    }
}
