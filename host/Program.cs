using System;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The start: does the engine's part for the game's scripts. It starts the web server stand-in on this machine
/// (unless GAME_SERVER names one), registers the scene builders, loads "start", then reads typed commands.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Microsoft.AspNetCore.Builder.WebApplication server = null;
        if (Environment.GetEnvironmentVariable("GAME_SERVER") == null)
        {
            server = ServerApp.Build("http://127.0.0.1:5080", null, 2525);
            server.StartAsync().GetAwaiter().GetResult();
            UnityWebRequest.ServerOverride = "http://127.0.0.1:5080/";
        }
        var shell = new Shell(Console.Out);
        Console.WriteLine("Type 'help' for the commands.");
        Scenes.Start();
        Console.Write(Shell.Screen());
        string line;
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null && shell.Run(line))
        {
        }
        if (Application.QuitRequested)
            Console.WriteLine("The app has quit.");
        else
            Engine.Quit();
        server?.StopAsync().GetAwaiter().GetResult();
        return 0;
    }
}
