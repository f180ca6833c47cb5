// Stand-in for Unity's engine (core): UnityEngine.Resources over the assets the player registered
// (EngineHost.RegisterResource) under their paths.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        // The asset at path, or the prefab's component when T is a component type.
        public static T Load<T>(string path) where T : Object
        {
            foreach (KeyValuePair<string, Object> entry in EngineHost._resources)
            {
                if (entry.Key != path) continue;
                T asset = asType<T>(entry.Value);
                if (asset != null) return asset;
            }
            return null;
        }

        // Every asset of that type in the folder and the folders below it.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = path.TrimEnd('/');
            List<T> found = new List<T>();
            foreach (KeyValuePair<string, Object> entry in EngineHost._resources)
            {
                if (folder.Length > 0 && entry.Key != folder && !entry.Key.StartsWith(folder + "/", StringComparison.Ordinal)) continue;
                T asset = asType<T>(entry.Value);
                if (asset != null) found.Add(asset);
            }
            return found.ToArray();
        }

        private static T asType<T>(Object asset) where T : Object
        {
            if (asset == null) return null;
            T typed = asset as T;
            if (typed != null) return typed;
            GameObject prefab = asset as GameObject;
            if (prefab != null && typeof(Component).IsAssignableFrom(typeof(T))) return prefab.GetComponent<T>();
            return null;
        }
    }
}
