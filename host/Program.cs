using System;

// The start: grows into the engine's part (scenes, frame loop, typed commands).
public static class Program
{
    public static int Main(string[] args)
    {
        Console.WriteLine("Host: nothing to start yet.");
        return 0;
    }
}
