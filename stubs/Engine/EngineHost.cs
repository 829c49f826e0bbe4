// Not a Unity API: the host-facing control of the engine stand-in (scenes, frames, prefab assets, resources, logs),
// used by the example program and the tests.
using System;
using System.IO;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static event Action<string, string> LogMessage;

        public static string ResourcesRoot { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static void RegisterScene(string name, Action build) { Runtime.scenes[name] = build; }
        public static void LoadScene(string name) { SceneManagement.SceneManager.LoadScene(name); }
        public static void RunFrame(float deltaTime) { Runtime.RunFrame(deltaTime); }

        public static GameObject CreatePrefab(string name)
        {
            GameObject g = new GameObject(name);
            g.isAsset = true;
            return g;
        }

        public static void RegisterResource(string path, Object asset) { Resources.registered[path] = asset; }

        public static void Reset()
        {
            Runtime.Clear();
            SceneManagement.SceneManager.Reset();
            Resources.registered.Clear();
            Time.Reset();
            Input.mousePosition = Vector3.zero;
            PlayerPrefs.Load();
        }

        internal static void RaiseLog(string type, string message) { LogMessage?.Invoke(type, message); }
    }
}
