using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

// Level files for test-plays from the level editor, as a designer makes them.
public static class Levels
{
    /// <summary>
    /// P starts the test-play; 6 s pass before the first board is dumped.
    /// </summary>
    private const string Play = "key P; wait 6; board; ";
    // Ends a script whose round is over: the screen with the result popup, its confirm, the screen after it.
    public const string Confirm = "screen; tap ConfirmButton; wait 1; screen";
    private static readonly string Folder = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", "PlaceholderLevelData");

    // A level file as the editor saves it, with more settings (",\"GameMode\":...") if given: rows of cells, each a colour letter (b r g y p v), a bubble type id, or '.'.
    public static string File(string settings, params string[] rows)
    {
        var bubbles = new List<string>();
        string colors = ".brgypv";
        for (int row = 0; row < rows.Length; row++)
        {
            string[] cells = rows[row].Split(' ');
            for (int col = 0; col < cells.Length; col++)
            {
                // '.' gives 0, a colour letter 1 to 6, and a digit -1, since digits are not in the
                // string; only color > 0 is a colour.
                int color = colors.IndexOf(cells[col][0]);
                if (cells[col] != ".")
                {
                    // bubbleData is JSON inside a JSON string, hence the escaped quotes. The mask
                    // is one bit per letter: b 1, r 2, g 4, y 8, p 16, v 32, the values
                    // colorWeights lists.
                    string data = color > 0 ? $"{{\\\"col\\\":{col},\\\"row\\\":{row},\\\"colorMask\\\":{1 << (color - 1)}}}" : $"{{\\\"col\\\":{col},\\\"row\\\":{row}}}";
                    // Colour cells are type 1; any other cell is written as its type id verbatim.
                    bubbles.Add($"{{\"bubbleType\":{(color > 0 ? "1" : cells[col])},\"bubbleData\":\"{data}\"}}");
                }
            }
        }
        string path = Path.Combine(Folder, "test_" + Guid.NewGuid().ToString("N") + ".txt");
        // settings go right after the bubbles array, inside the top-level object; rowCount counts
        // every row given, empty ones included.
        System.IO.File.WriteAllText(path, "{\"levelSettings\":{\"startingBubbles\":[],\"colorWeights\":[{\"color\":0,\"weight\":1},{\"color\":1,\"weight\":1},"
            + "{\"color\":2,\"weight\":1},{\"color\":4,\"weight\":1},{\"color\":8,\"weight\":1},{\"color\":16,\"weight\":1},{\"color\":32,\"weight\":1}],"
            + $"\"bubbleCount\":30}},\"version\":\"0.0.2\",\"rowCount\":{rows.Length},\"bubbles\":[{string.Join(",", bubbles)}]{settings}}}");
        return path;
    }

    // The round ended with the result popup of its mode (its title, the level and the score), and its confirm went back to the editor.
    public static void AssertResult(string output, string title, string score, string editor = "LevelEditor")
    {
        // Confirm ends with two screens, so the result popup is in the last but one, and the last
        // starts with the scene the confirm returned to.
        string[] screens = output.Split("scene: ");
        Assert.Contains("PacWinPopup(Clone)", screens[^2]);
        Assert.Contains($"text TallyScore: {score}\n", screens[^2]);
        Assert.Contains($"text Title: {title}\n", screens[^2]);
        Assert.Contains("text LevelNumber: Level 1\n", screens[^2]);
        Assert.StartsWith(editor + "\n", screens[^1]);
    }

    /// <summary>
    /// Loads the level into the editor, test-plays it with the given shots, then deletes the level
    /// file.
    /// </summary>
    public static string TestPlay(string level, string shots)
    {
        using var player = new PlayerProcess().Write("playerData.json", "{\"playerAge\":18}");
        try
        {
            return player.Run($"file {level}; tap LoadButton; " + Play + shots, "--scene", "LevelEditor");
        }
        finally
        {
            System.IO.File.Delete(level);
        }
    }
}
