using System;
using UnityEngine;

/// <summary>
/// Starts the game on the engine stand-in and reads typed commands, one a line: each is a player's
/// action or an engine report, and after each the lines of the screen that changed are printed.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scene scene = Scene.Build();
        bool quit = false;
        Application.quitting += () => quit = true;
        Console.WriteLine(scene.Show());
        Console.WriteLine("> wait 180");
        Console.WriteLine(scene.Run("wait 180"));
        Console.WriteLine(scene.Run("help"));
        string line;
        while (!quit && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.WriteLine("> " + line);
            Console.WriteLine(scene.Run(line));
        }
    }
}
