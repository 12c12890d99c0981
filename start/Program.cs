// The start: does the engine's part for the game and no more.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        Console.WriteLine("start: the game's first scene is not joined yet");
        return 0;
    }
}
