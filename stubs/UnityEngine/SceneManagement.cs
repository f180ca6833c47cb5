// Stand-in for Unity's engine (core): UnityEngine.SceneManagement. A scene is the builder the player
// registered under its name (EngineHost.RegisterScene); it loads at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            EngineHost.requestScene(sceneName, mode);
        }
    }
}
