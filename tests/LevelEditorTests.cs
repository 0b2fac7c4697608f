using System;
using System.IO;
using Xunit;

public class LevelEditorTests
{
    // A designer paints two brushes and a random bubble, erases with Ctrl, changes the rows, tunes, saves, clears, loads and test-plays.
    [Fact]
    public void DesignerPaintsSavesLoadsAndTestPlaysALevel()
    {
        // A fresh name per run keeps this level apart from other files in the folder the editor
        // loads from; the finally block deletes it.
        string name = "test_" + Guid.NewGuid().ToString("N");
        string file = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", "PlaceholderLevelData", name + ".txt");
        // The profile already has an age, so no age gate popup stands over the editor.
        using var player = new PlayerProcess().Write("playerData.json", "{\"playerAge\":18}");
        try
        {
            string output = player.Run("tap RedBrush; tap BlueBrush right; touch -5 8.3; drag -4 8.3; drag -3 8.3; release; "
                + "touch -4.5 7.43 right; drag -3.5 7.43 right; release; tap RandomsTab; tap R1; touch -2.5 7.43; release; "
                + "tap RedBrush; touch -3 8.3; key LeftControl; release; board; "
                + "tap PlusTwoRowsBrush; touch -4.5 7.43; release; board; tap MinusTwoRowsBrush; touch -4.5 7.43; release; tap TrimButton; "
                + "type R1Blue 5; tap TuningTab; type BlueWeight 3; type StarScore2 2500; type ShotCount 25; "
                + $"file {file}; tap SaveAsButton; board; tap NewButton; board; file {file}; tap LoadButton; board; screen; "
                + "key P; wait 6; board; shoot -4 8; wait 2; shoot -5.2 6.5; wait 2; board", "--scene", "LevelEditor");
            // Only the editor's board dump begins with "level ". So boards[0] is what came before
            // the first dump, and everything after the load, fields and test-play boards included,
            // falls into boards[5].
            string[] boards = output.Split("level ");

            // Ctrl with the red brush erased the last red of the drag, leaving "r r . ."; R is the
            // bubble painted from R1.
            Assert.Contains("rows 10, shots 30\n   0 | r r . .", boards[1]);
            Assert.Contains("   1 |  b b R .", boards[1]);
            // Plus two rows inserted two rows at the touched row 1: row 0 stays, the blue row
            // moves to 3 and the count goes from 10 to 12.
            Assert.Contains("rows 12, shots 30\n   0 | r r .", boards[2]);
            Assert.Contains("   3 |  b b R .", boards[2]);
            // Minus two rows and Trim leave only the two painted rows; ShotCount 25 shows as shots
            // 25.
            Assert.StartsWith(name + ", rows 2, shots 25\n   0 | r r .", boards[3]);
            // The R1 blue weight of 5 is saved as blueRandomWeight, apart from the tuned
            // BlueWeight of 3.
            Assert.Contains("\"blueRandomWeight\":5.0", File.ReadAllText(file));
            // New clears the name and the cells and falls back to 30 shots.
            Assert.StartsWith(", rows 2, shots 30\n   0 | . . .", boards[4]);
            Assert.StartsWith(name + ", rows 2, shots 25\n   0 | r r . .", boards[5]);
            Assert.Contains("   1 |  b b R .", boards[5]);
            Assert.Contains("field BlueWeight: 3", boards[5]);
            Assert.Contains("field StarScore2: 2500", boards[5]);
            // In the test-play shots start at 99 whatever the level saved, and the R of row 1 has
            // become a plain colour.
            Assert.Contains("score 0, shots 99, queue r b b r r\n   0 | r r .", boards[5]);
            Assert.Contains("   1 |  b b r .", boards[5]);
            // After two shots row 0 keeps only its two reds.
            Assert.Contains("score 175, shots 99, queue b r r b\n   0 | r r . . . . . . . . . \n", boards[5]);
        }
        finally
        {
            // The file sits in the build's Resources folder, so it is removed even when an
            // assertion fails.
            File.Delete(file);
        }
    }

    // The obstacles tab stays open when tapped again; the food, spike, vanishing and moving steel brushes turn a plain bubble
    // into theirs; the multi-hit bubble survives its first hit.
    [Fact]
    public void ObstacleBrushesPaintTheirBubbles()
    {
        var (output, level) = Edit("LevelEditor", "PlaceholderLevelData", file => "tap ObstaclesTab; tap RedBrush; touch -5 8.3; drag -4 8.3; release; "
            + "tap BlueBrush; touch 5 8.3; release; tap PlainRedBrush; touch 1 8.3; drag 2 8.3; drag 3 8.3; drag 4 8.3; release; "
            + "tap FoodBrush; touch 1 8.3; release; tap SpikeBrush; touch 2 8.3; release; tap VanishingBrush; touch 3 8.3; release; "
            + $"tap MovingSteelBrush; touch 4 8.3; release; tap MultiHitWildBrush; touch -3 8.3; release; file {file}; tap SaveAsButton; "
            + "key P; wait 6; shoot -2 7.4; wait 3; board");

        // One bubbleType per obstacle brush; the comma after the id keeps a shorter id from
        // matching inside a longer one.
        foreach (int type in new[] { 6, 23, 25, 21 })
        {
            Assert.Contains($"\"bubbleType\":{type},", level);
        }
        Assert.Contains("score 425, shots 99, queue r b b r b\n   0 | . . M . . . r r r M b", output);
    }

    // A new level takes championship release rows and delays, and keeps its boosters through a load and a second save.
    [Fact]
    public void ANewLevelKeepsItsReleasesAndBoosters()
    {
        // SaveButton after the load writes over the same file, so the level read back shows what
        // the load kept.
        var (output, level) = Edit("LevelEditor", "PlaceholderLevelData", file => "tap ChampionshipTab; pick Release1Left 2; tap Release1Delay; "
            + $"pick InGameBooster1 2; pick PreGameBooster3 4; file {file}; tap SaveAsButton; tap NewButton; file {file}; tap LoadButton; tap SaveButton; screen");

        Assert.Contains("text Release1LeftCaption: blinky\n", output);
        Assert.Contains("text Release1Delay: 2\n", output);
        Assert.Contains("text InGameBooster1Caption: SuperAim\n", output);
        Assert.Contains("text PreGameBooster3Caption: PlusTenBubbles\n", output);
        // The Release1Delay of 2 is saved as throwsInBetween.
        Assert.Contains("\"throwsInBetween\":2,\"leftReleaseGhost\":\"blinky\"", level);
        Assert.Contains("\"InGameBooster1\":\"SuperAim\"", level);
        Assert.Contains("\"PreGameBooster3\":\"PlusTenBubbles\"", level);
    }

    // The MessageCollect example's editor test-plays the level it saved in its own folder, and comes back to its scene.
    [Fact]
    public void McEditorTestPlaysItsLevelAndComesBack()
    {
        // The script waits 75 s for the round to end by itself before confirming its result.
        var (output, _) = Edit("LevelEditor_mc", "PlaceholderLevelData_mc",
            file => $"tap RedBrush; touch -5 8.3; release; file {file}; tap SaveAsButton; key P; wait 6; board; wait 75; " + Levels.Confirm);

        Assert.Contains("score 0, shots 99, queue r r r r r\n   0 | r . .", output);
        // The confirm must land back in the mc editor scene, not the default LevelEditor.
        Levels.AssertResult(output, "Rescue", "0", "LevelEditor_mc");
    }

    // Runs an editor scene with the script made for a new level file in the folder; returns the output and the file as saved.
    private static (string, string) Edit(string scene, string folder, Func<string, string> script)
    {
        // The script gets the full path so its "file" command names this same file for Save As.
        string file = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", folder, "test_" + Guid.NewGuid().ToString("N") + ".txt");
        using var player = new PlayerProcess().Write("playerData.json", "{\"playerAge\":18}");
        try
        {
            string output = player.Run(script(file), "--scene", scene);
            // Read before the finally block deletes the file.
            return (output, File.ReadAllText(file));
        }
        finally
        {
            File.Delete(file);
        }
    }
}
