// Stand-in for Unity's engine (core): UnityEngine.Application (dataPath, LoadLevel, Quit).
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Application
    {
        public static string dataPath
        {
            get { return EngineHost.DataPath; }
        }

        [Obsolete("Use SceneManager.LoadScene")]
        public static void LoadLevel(string name)
        {
            SceneManager.LoadScene(name, LoadSceneMode.Single);
        }

        // Sends OnApplicationQuit and sets EngineHost.QuitRequested; the player then ends.
        public static void Quit()
        {
            EngineHost.quit();
        }
    }
}
