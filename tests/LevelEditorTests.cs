using System;
using System.IO;
using Xunit;

public class LevelEditorTests
{
    // A designer paints two brushes and a random bubble, erases with Ctrl, changes the rows, tunes, saves, clears, loads and test-plays.
    [Fact]
    public void DesignerPaintsSavesLoadsAndTestPlaysALevel()
    {
        string name = "test_" + Guid.NewGuid().ToString("N");
        string file = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", "PlaceholderLevelData", name + ".txt");
        using var player = new PlayerProcess().Write("playerData.json", "{\"playerAge\":18}");
        try
        {
            string output = player.Run("tap RedBrush; tap BlueBrush right; touch -5 8.3; drag -4 8.3; drag -3 8.3; release; "
                + "touch -4.5 7.43 right; drag -3.5 7.43 right; release; tap RandomsTab; tap R1; touch -2.5 7.43; release; "
                + "tap RedBrush; touch -3 8.3; key LeftControl; release; board; "
                + "tap PlusTwoRowsBrush; touch -4.5 7.43; release; board; tap MinusTwoRowsBrush; touch -4.5 7.43; release; tap TrimButton; "
                + "tap TuningTab; type BlueWeight 3; type StarScore2 2500; type ShotCount 25; type R1Blue 5; "
                + $"file {file}; tap SaveAsButton; board; tap NewButton; board; file {file}; tap LoadButton; board; screen; "
                + "key P; wait 6; board; shoot -4 8; wait 2; board", "--scene", "LevelEditor");
            string[] boards = output.Split("level ");

            Assert.Contains("rows 10, shots 30\n   0 | r r . .", boards[1]);
            Assert.Contains("   1 |  b b R .", boards[1]);
            Assert.Contains("rows 12, shots 30\n   0 | r r .", boards[2]);
            Assert.Contains("   3 |  b b R .", boards[2]);
            Assert.StartsWith(name + ", rows 2, shots 25\n   0 | r r .", boards[3]);
            Assert.Contains("\"blueRandomWeight\":5.0", File.ReadAllText(file));
            Assert.StartsWith(", rows 2, shots 30\n   0 | . . .", boards[4]);
            Assert.StartsWith(name + ", rows 2, shots 25\n   0 | r r . .", boards[5]);
            Assert.Contains("   1 |  b b R .", boards[5]);
            Assert.Contains("field BlueWeight: 3", boards[5]);
            Assert.Contains("field StarScore2: 2500", boards[5]);
            Assert.Contains("score 0, shots 99, queue b r b b r\n   0 | r r .", boards[5]);
            Assert.Contains("   1 |  b b b .", boards[5]);
            Assert.Contains("score 425, shots 99", boards[5]);
        }
        finally
        {
            File.Delete(file);
        }
    }
}
