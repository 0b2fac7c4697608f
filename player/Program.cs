// The start: does the Unity player's part (scenes, frame loop, typed commands); scenes come with issue 3.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        Console.WriteLine("Program player: no scenes yet");
        return 0;
    }
}
