// Stand-in for the Unity engine (UnityEngine.SceneManagement): Scene, SceneManager and LoadSceneMode. A scene is built by the code the host registered under its name (EngineHost.RegisterScene); a name with nothing registered loads as an empty scene.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    internal sealed class SceneData
    {
        internal string name;
        internal bool isLoaded;
    }

    public struct Scene
    {
        internal SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name
        {
            get { return data != null ? data.name : null; }
        }

        public bool isLoaded
        {
            get { return data != null && data.isLoaded; }
        }

        public bool IsValid()
        {
            return data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in EngineHost.AllGameObjects())
                if (data != null && go.scene == data && go.transform.parent == null && !go.isDestroyed)
                    roots.Add(go);
            return roots.ToArray();
        }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<SceneData> loaded = new List<SceneData>();
        private static readonly List<Action> operations = new List<Action>();
        private static SceneData active;
        private static SceneData building;

        /// <summary>Loads the scene over the next frame: at the end of the current frame (or of the next one, outside a frame).</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            operations.Add(() =>
            {
                if (mode == LoadSceneMode.Single)
                {
                    foreach (SceneData s in loaded.ToArray())
                        Unload(s);
                }
                SceneData scene = new SceneData { name = sceneName, isLoaded = true };
                loaded.Add(scene);
                if (mode == LoadSceneMode.Single || active == null)
                    active = scene;
                Action build;
                if (builders.TryGetValue(sceneName, out build))
                {
                    SceneData outer = building;
                    building = scene;
                    try
                    {
                        EngineHost.BuildDeferred(build);
                    }
                    finally
                    {
                        building = outer;
                    }
                }
                op.isDone = true;
            });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            // The only loaded scene can be unloaded in this stub, unlike Unity, which does not
            // support unloading the last loaded scene.
            SceneData scene = loaded.Find(s => s.name == sceneName);
            if (scene == null)
                return null;
            AsyncOperation op = new AsyncOperation();
            operations.Add(() =>
            {
                Unload(scene);
                op.isDone = true;
            });
            return op;
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !scene.data.isLoaded)
                return false;
            active = scene.data;
            return true;
        }

        public static Scene GetActiveScene()
        {
            return new Scene(active);
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(loaded.Find(s => s.name == name));
        }

        private static void Unload(SceneData scene)
        {
            if (!scene.isLoaded)
                return;
            EngineHost.DestroyTogether(EngineHost.Roots(scene));
            scene.isLoaded = false;
            loaded.Remove(scene);
            if (active == scene)
                active = loaded.Count > 0 ? loaded[0] : null;
        }

        /// <summary>The scene a new object joins: the one being built, else the active one (an untitled scene if none is loaded).</summary>
        internal static SceneData SceneForNewObject()
        {
            if (building != null)
                return building;
            if (active == null)
            {
                active = new SceneData { name = "", isLoaded = true };
                loaded.Add(active);
            }
            return active;
        }

        /// <summary>Carries out the loads and unloads asked for before this point (called at the end of each frame).</summary>
        internal static void ProcessOperations()
        {
            Action[] ops = operations.ToArray();
            operations.Clear();
            foreach (Action op in ops)
                op();
        }

        internal static void UnloadAll()
        {
            for (int i = loaded.Count - 1; i >= 0; i--)
                if (i < loaded.Count)
                    Unload(loaded[i]);
        }

        internal static void ResetAll()
        {
            builders.Clear();
            loaded.Clear();
            operations.Clear();
            active = null;
            building = null;
        }
    }
}
