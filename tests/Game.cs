using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game afresh for a test, in a data folder of its own as a new install has.
/// </summary>
public static class Game
{
    public static string Folder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "jumper-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("UNITY_DATA", folder);
        return folder;
    }

    /// <summary>
    /// The menu after the splash and loading screens, with the given save data in data.json.
    /// </summary>
    public static Scene Menu(SaveData save = null)
    {
        Folder();
        if (save != null)
        {
            new DataSaveManager().SaveGameData(save);
        }
        Scene scene = Scene.Build();
        scene.Wait(180);
        return scene;
    }

    /// <summary>
    /// A play started from the menu's play button, the ball not yet landed.
    /// </summary>
    public static Scene Play(SaveData save = null)
    {
        Scene scene = Menu(save);
        scene.Run("click ButtonPlay");
        scene.Wait(60);
        return scene;
    }

    /// <summary>
    /// What the action printed on standard output.
    /// </summary>
    public static string Output(Action action)
    {
        var writer = new StringWriter();
        TextWriter old = Console.Out;
        Console.SetOut(writer);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(old);
        }
        return writer.ToString();
    }
}
