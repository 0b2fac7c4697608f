using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

// Starts the player as `dotnet run --project player` does, in a new process with its own data folder and a fixed seed.
public sealed class PlayerProcess : IDisposable
{
    /// <summary>
    /// One folder per instance, kept across Run calls so a later run sees what an earlier one
    /// saved; Dispose deletes it.
    /// </summary>
    public readonly string dataDir = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Applied after the defaults, so an entry here replaces PLAYER_SEED.
    /// </summary>
    public readonly Dictionary<string, string> environment = new Dictionary<string, string>();

    // Writes a file (the profile playerData.json, facebook.json, ...) into the player's data folder.
    public PlayerProcess Write(string name, string text)
    {
        Directory.CreateDirectory(dataDir);
        File.WriteAllText(Path.Combine(dataDir, name), text);
        return this;
    }

    public string Run(string script, params string[] args)
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
        Array.ForEach(args, start.ArgumentList.Add);
        start.Environment["PLAYER_DATA_DIR"] = dataDir;
        start.Environment["PLAYER_SEED"] = "1";
        foreach (var pair in environment)
        {
            start.Environment[pair.Key] = pair.Value;
        }
        using Process player = Process.Start(start);
        // Standard error is read and dropped, so a full error pipe cannot stall the player while
        // stdout is read.
        player.ErrorDataReceived += (sender, e) => { };
        player.BeginErrorReadLine();
        // One command per line; the closing quit and the closed input let the player exit, so
        // ReadToEnd returns.
        player.StandardInput.Write(script.Replace("; ", "\n") + "\nquit\n");
        player.StandardInput.Close();
        // Reading to the end before waiting for exit avoids a hang on a full output pipe.
        string output = player.StandardOutput.ReadToEnd();
        player.WaitForExit();
        return output;
    }

    public void Dispose()
    {
        if (Directory.Exists(dataDir))
        {
            Directory.Delete(dataDir, true);
        }
    }
}
