using System.IO;
using UnityEngine;
using Player.Scenes;

namespace Player
{
    /// <summary>
    /// The start, as Unity's player does it: a fresh engine, the game's layers, tags and Resources
    /// assets, its scenes by name, then StartMenuScene and a few frames.
    /// </summary>
    public static class PlayerHost
    {
        /// <summary>Frames run after loading the first scene (Awake, Start, the first Updates).</summary>
        public const int StartFrames = 3;

        /// <summary>The scenes the game loads by name; their builders live in player/Scenes/.</summary>
        static readonly (string name, System.Action build)[] Scenes =
        {
            ("StartMenuScene", StartMenuScene.Build),
            ("GameSetupScene", GameSetupScene.Build),
            ("LevelEditorScene", LevelEditorScene.Build),
        };

        public static void Setup(int seed = 0)
        {
            EngineHost.Reset();
            clearGameCaches();
            Commands.Reset();
            EngineHost.DataPath = Path.Combine(Directory.GetCurrentDirectory(), "Game_Data");
            Random.InitState(seed);
            GameAssets.Register();
            foreach (var scene in Scenes)
            {
                EngineHost.RegisterScene(scene.name, scene.build);
            }
            Started = Commands.Run(() =>
            {
                EngineHost.LoadScene("StartMenuScene");
                for (int i = 0; i < StartFrames; i++)
                {
                    EngineHost.Step();
                }
            });
        }

        /// <summary>What the start printed: the scene, and the music it started.</summary>
        public static string Started { get; private set; }

        /// <summary>Runs one typed command and returns what it printed.</summary>
        public static string Execute(string commandLine)
        {
            return Commands.Execute(commandLine);
        }

        /// <summary>
        /// A new start is a new process in Unity: the settings are read from SettingsFile.txt again.
        /// (GameAssets.Register clears the caches of assets.)
        /// </summary>
        static void clearGameCaches()
        {
            Fields.SetStatic(typeof(Settings), "INSTANCE", null);
        }
    }
}
