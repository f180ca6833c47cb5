/*
 * Drives the start menu with typed commands passed to run, then checks the results. It reads back
 * the "show" dump, sound and quit lines, Unity quality and screen settings, AudioManager volumes
 * and SettingsFile.txt. The helpers filter output by line prefix and navigate into the Settings
 * panel. Most tests finish by asserting that EngineHost reports no errors.
 */
using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

/// <summary>
/// The main menu and its settings, through the player's start and typed commands. Each test runs
/// in a fresh working directory, so SettingsFile.txt starts absent and does not leak.
/// </summary>
public class StartMenuTests : PlayerSession
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this setup runs before each one.
    /// </summary>
    public StartMenuTests()
    {
        PlayerHost.Setup();
    }

    private static string[] lines(string output, string prefix)
    {
        // Matching lines keep their output order, so Assert.Equal checks order as well as content;
        // an empty array results when none match.
        return output.Split('\n').Where(l => l.StartsWith(prefix)).ToArray();
    }

    /// <summary>Opens Settings (the fourth button) and moves to option index.</summary>
    private static void openSettingsAt(int index)
    {
        // Three downs move from NewGame to Settings and A opens it; each further down then steps
        // through the options, so index 5 reaches the sixth option, music volume, as the order in
        // EachOfTheSixSettingsChanges shows.
        run("pad 1 DPAD_DOWN", "pad 1 DPAD_DOWN", "pad 1 DPAD_DOWN", "pad 1 A");
        for (int i = 0; i < index; i++)
        {
            run("pad 1 DPAD_DOWN");
        }
    }

    [Fact]
    public void StartShowsTheFiveButtonsWithTheFirstSelectedAndMenuMusic()
    {
        string show = run("show");
        Assert.Contains("scene StartMenuScene\n", show);
        Assert.Equal(new[] { "text NewGame: \"New Game\"", "text QuickStart: \"Quick Start\"", "text LevelEditor: \"Level Editor\"",
            "text Settings: \"Settings\"", "text Exit: \"Exit\"" }, lines(show, "text "));
        Assert.Equal(new[] { "selected NewGame" }, lines(show, "selected "));
        Assert.Single(lines(show, "music event:/"));
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void DownAndUpMoveTheSelectionWithTheNavigationSound()
    {
        Assert.Equal("sound event:/Sound/InterfaceSounds/InterfaceBrowse\n", run("pad 1 DPAD_DOWN"));
        Assert.Equal(new[] { "selected QuickStart" }, lines(run("show"), "selected "));
        Assert.Equal("sound event:/Sound/InterfaceSounds/InterfaceBrowse\n", run("key DownArrow"));
        Assert.Equal(new[] { "selected LevelEditor" }, lines(run("show"), "selected "));
        // A second pad and the left stick also navigate: up from LevelEditor returns to
        // QuickStart.
        Assert.Equal("sound event:/Sound/InterfaceSounds/InterfaceBrowse\n", run("pad 2 LSTICK_UP"));
        Assert.Equal(new[] { "selected QuickStart" }, lines(run("show"), "selected "));
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void EachOfTheSixSettingsChanges()
    {
        openSettingsAt(0);
        Assert.Contains("open Options\n", run("show"));

        int quality = QualitySettings.GetQualityLevel();
        run("pad 1 DPAD_RIGHT");
        Assert.NotEqual(quality, QualitySettings.GetQualityLevel());

        int width = UnityEngine.Screen.width;
        // Each option is one down from the previous one, in the order quality, resolution, full
        // screen, then the three volumes.
        run("pad 1 DPAD_DOWN", "pad 1 DPAD_RIGHT");
        Assert.NotEqual(width, UnityEngine.Screen.width);

        bool fullScreen = UnityEngine.Screen.fullScreen;
        run("pad 1 DPAD_DOWN", "pad 1 DPAD_RIGHT");
        Assert.NotEqual(fullScreen, UnityEngine.Screen.fullScreen);

        Func<float>[] volumes = { () => AudioManager.instance.masterVolume, () => AudioManager.instance.soundVolume,
            () => AudioManager.instance.musicVolume };
        foreach (Func<float> volume in volumes)
        {
            float before = volume();
            // Holding the stick left for half a second must lower the volume by more than 0.2; a
            // single tap would not prove a continuous change.
            run("pad 1 DPAD_DOWN", "padhold 1 LSTICK_LEFT", "wait 0.5", "padrelease 1 LSTICK_LEFT");
            Assert.True(volume() < before - 0.2f);
        }
        // a D-pad step reaches the bus too, on its release
        float music = AudioManager.instance.musicVolume;
        // The loop leaves the selection on music volume, so this tap acts on that bus.
        run("pad 1 DPAD_LEFT");
        Assert.True(AudioManager.instance.musicVolume < music);
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void CancelReturnsToTheMainMenuAndSavesTheVolumes()
    {
        openSettingsAt(5);
        run("padhold 1 LSTICK_LEFT", "wait 0.5", "padrelease 1 LSTICK_LEFT");
        float music = AudioManager.instance.musicVolume;
        Assert.Equal("sound event:/Sound/InterfaceSounds/InterfaceBack\n", run("pad 1 B"));

        string show = run("show");
        Assert.DoesNotContain("open Options", show);
        Assert.Equal(new[] { "selected Settings" }, lines(show, "selected "));
        // The saved line is the key, a space, and the float's default string form, which must
        // equal the value read after the hold.
        Assert.Contains("MUSIC_VOLUME " + music, File.ReadAllLines("SettingsFile.txt"));
        // Cancel restores the Settings button, so one down lands on Exit.
        run("pad 1 DPAD_DOWN");
        Assert.Equal(new[] { "selected Exit" }, lines(run("show"), "selected "));
        Assert.Equal(0, EngineHost.ErrorCount);
    }

    [Fact]
    public void ANewStartReadsTheSavedVolumesBack()
    {
        File.WriteAllLines("SettingsFile.txt", new[] { "MASTER_VOLUME 0.5", "SOUND_VOLUME 0.25", "MUSIC_VOLUME 0.75" });
        // Setup runs again after the file is written, simulating a fresh start that loads it.
        PlayerHost.Setup();
        Assert.Equal(0.5f, AudioManager.instance.masterVolume);
        Assert.Equal(0.25f, AudioManager.instance.soundVolume);
        Assert.Equal(0.75f, AudioManager.instance.musicVolume);
        openSettingsAt(0);
        Assert.Contains("value MusicVolume: 0.75\n", run("show"));
    }

    [Fact]
    public void ExitEndsTheProgram()
    {
        // Up from the first button wraps around to Exit.
        run("pad 1 DPAD_UP");
        Assert.Equal(new[] { "selected Exit" }, lines(run("show"), "selected "));
        Assert.Contains("quit\n", run("pad 1 A"));
        Assert.True(EngineHost.QuitRequested);
    }
}
