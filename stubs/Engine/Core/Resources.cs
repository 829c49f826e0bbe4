// Stand-in for UnityEngine.Resources: assets registered by the host (EngineHost.RegisterResource), and text files
// under EngineHost.ResourcesRoot loaded as TextAssets.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            if (registered.TryGetValue(path, out Object asset))
                return asset as T;
            if (typeof(T) != typeof(TextAsset))
                return null;
            string folder = Path.Combine(EngineHost.ResourcesRoot, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(folder))
                return null;
            foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
                return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T;
            return null;
        }

        // Every registered asset of the type in the folder or below it.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            string prefix = path.TrimEnd('/') + "/";
            foreach (KeyValuePair<string, Object> p in registered)
                if ((path.Length == 0 || p.Key.StartsWith(prefix)) && p.Value is T asset)
                    list.Add(asset);
            return list.ToArray();
        }
    }
}
