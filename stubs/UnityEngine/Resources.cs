// Stand-in for the Unity engine (UnityEngine): Resources, loading from the Resources folder beside the program: <path>.json fills a ScriptableObject, .txt/.csv/.json/.bytes files are TextAssets, other asset types (art) with no file are blank placeholders; no prefab files exist, so a GameObject or component path gives null unless the host registered code that makes the prefabs of its folder (EngineHost.RegisterPrefabs).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".txt", ".csv", ".json", ".bytes" };
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Func<string, GameObject>> prefabBuilders = new Dictionary<string, Func<string, GameObject>>();
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static GameObject prefabHolder;

        private static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>The same asset object for the same path and type, as Unity returns.</summary>
        internal static Object Load(string path, Type type)
        {
            if (path == null)
                return null;
            string key = type.FullName + "|" + path;
            Object asset;
            if (cache.TryGetValue(key, out asset) && asset)
                return asset;
            asset = LoadNew(path, type);
            if (asset != null)
                cache[key] = asset;
            return asset;
        }

        private static Object LoadNew(string path, Type type)
        {
            string file = Path.Combine(Root, path);
            string name = Path.GetFileName(path);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (!File.Exists(file + ".json") || type.IsAbstract)
                    return null;
                ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
                so.name = name;
                JsonConvert.PopulateObject(File.ReadAllText(file + ".json"), so, UnityFieldsResolver.Settings);
                Cloner.FillSerializedDefaults(so);
                so.SendCreated();
                return so;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                foreach (string ext in TextExtensions)
                    if (File.Exists(file + ext))
                        return new TextAsset(name, File.ReadAllBytes(file + ext));
                // Any asset at the path: a prefab, when the host makes one there.
                return type == typeof(Object) ? Prefab(path) : null;
            }
            if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = Prefab(path);
                if (prefab == null)
                    return null;
                return type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
            }
            if (type.IsAbstract)
                return null;
            try
            {
                Object placeholder = (Object)Activator.CreateInstance(type, true);
                placeholder.name = name;
                return placeholder;
            }
            catch (MissingMethodException)
            {
                return null;
            }
        }

        /// <summary>
        /// The prefab the host's code makes for the path (once), kept under an inactive holder so
        /// that, like an asset, it never runs; its clones do. The holder is in no loaded scene, so
        /// like an asset it outlives every scene change.
        /// </summary>
        private static GameObject Prefab(string path)
        {
            GameObject prefab;
            if (prefabs.TryGetValue(path, out prefab) && prefab)
                return prefab;
            foreach (KeyValuePair<string, Func<string, GameObject>> builder in prefabBuilders)
            {
                if (!path.StartsWith(builder.Key + "/"))
                    continue;
                if (!prefabHolder)
                {
                    prefabHolder = new GameObject("Resources (prefabs)");
                    prefabHolder.SetActive(false);
                    prefabHolder.SetSceneOfTree(new SceneManagement.SceneData { name = "Resources", isLoaded = true });
                }
                // Built with activation held back until it sits under the holder.
                EngineHost.BuildDeferred(() =>
                {
                    prefab = builder.Value(path);
                    if (prefab != null)
                        prefab.transform.SetParent(prefabHolder.transform, false);
                });
                if (prefab == null)
                    return null;
                prefab.name = Path.GetFileName(path);
                prefabs[path] = prefab;
                return prefab;
            }
            return null;
        }

        /// <summary>The TextAssets in a folder (files directly inside it).</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            string dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
            {
                string[] files = Directory.GetFiles(dir);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string f in files)
                {
                    if (Array.IndexOf(TextExtensions, Path.GetExtension(f).ToLowerInvariant()) < 0)
                        continue;
                    T asset = Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)), typeof(T)) as T;
                    if (asset != null)
                        found.Add(asset);
                }
            }
            return found.ToArray();
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>>(cache))
                if (ReferenceEquals(pair.Value, assetToUnload))
                    cache.Remove(pair.Key);
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { isDone = true };
        }

        internal static void ClearCache()
        {
            cache.Clear();
            prefabs.Clear();
            prefabBuilders.Clear();
            prefabHolder = null;
        }
    }
}
