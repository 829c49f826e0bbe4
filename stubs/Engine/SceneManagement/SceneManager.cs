// Stand-in for UnityEngine.SceneManagement: scenes are builders registered with EngineHost.RegisterScene,
// loaded at the start of the next frame.

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// A Scene here holds only a name; Unity's Scene also exposes buildIndex, path and isLoaded.
    /// </summary>
    public struct Scene
    {
        internal Scene(string name) { this.name = name; }

        public string name { get; }
    }

    public static class SceneManager
    {
        public static event System.Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() { return Runtime.activeScene; }
        public static void LoadScene(string sceneName) { Runtime.LoadScene(sceneName, null); }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            Runtime.LoadScene(sceneName, op);
            return op;
        }

        internal static void RaiseActiveSceneChanged(Scene old, Scene current)
        {
            activeSceneChanged?.Invoke(old, current);
        }

        internal static void Reset() { activeSceneChanged = null; }
    }
}
