// Starts the stand-in server (stubs/Server) that the game's web requests go to, as the player does (see DESIGN.md).
using System;

public static class ServerStart
{
    // Unless STANDIN_SERVER already names a server (one a test started, or an earlier run in this process): starts one on a
    // free port of 127.0.0.1 and sets STANDIN_SERVER to it. PLAYER_CONTENT_DIR: the content folder the CDN serves (TOC.json
    // and the files it lists; none if unset). PLAYER_SERVER_DATA: the file that keeps player data and scores across runs
    // (in memory if unset).
    public static void Start()
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("STANDIN_SERVER")))
        {
            string url = new StandIn.Server().Start(0, Environment.GetEnvironmentVariable("PLAYER_CONTENT_DIR"),
                Environment.GetEnvironmentVariable("PLAYER_SERVER_DATA"));
            Environment.SetEnvironmentVariable("STANDIN_SERVER", url);
        }
    }
}
