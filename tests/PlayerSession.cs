using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;

/// <summary>
/// What the test classes that drive the player share: each test runs in a fresh working directory
/// (the old one comes back and the fresh one goes on Dispose), and typed commands run through
/// PlayerHost. The test class starts the player (PlayerHost.Setup) itself, after any files it puts
/// in the directory.
/// </summary>
public abstract class PlayerSession : IDisposable
{
    private readonly string _oldDirectory = Directory.GetCurrentDirectory();
    private readonly string _directory = Directory.CreateTempSubdirectory().FullName;

    protected PlayerSession()
    {
        Directory.SetCurrentDirectory(_directory);
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(_oldDirectory);
        Directory.Delete(_directory, true);
    }

    /// <summary>Runs the typed commands in order; returns what they printed.</summary>
    protected static string run(params string[] commands)
    {
        return string.Concat(commands.Select(PlayerHost.Execute));
    }

    /// <summary>Starts the player and presses New Game (the main menu's first button).</summary>
    protected static void newGame()
    {
        PlayerHost.Setup();
        run("pad 1 A", "wait 0.2");
    }

    /// <summary>The line of `show` that starts so, or null.</summary>
    protected static string line(string prefix)
    {
        return run("show").Split('\n').FirstOrDefault(l => l.StartsWith(prefix));
    }

    /// <summary>A custom level in the working directory: CustomLevels/name with its data and a blank screenshot.</summary>
    protected static void customLevel(string name, IEnumerable<string> levelData)
    {
        string folder = Directory.CreateDirectory(Path.Combine("CustomLevels", name)).FullName;
        File.WriteAllLines(Path.Combine(folder, "levelData.txt"), levelData);
        File.WriteAllBytes(Path.Combine(folder, "levelScreenshot.png"), new Texture2D(4, 4).EncodeToPNG());
    }
}
