// Stand-in for the Unity engine (UnityEngine): EngineHost, the host's entry point (not Unity API) that runs frames with a fixed step: Time, Start/FixedUpdate/Update/LateUpdate, coroutines, animation events, end-of-frame destruction, scene loads. Used by the start program and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Seconds of unscaled time per frame.</summary>
        public static float FrameStep = 1f / 30f;

        /// <summary>Set by Application.Quit; the program can stop its loop on it.</summary>
        public static bool QuitRequested;

        /// <summary>Raised at the start of each frame, after Time has advanced and before any script runs.</summary>
        public static event Action BeforeUpdate;

        internal static double RealTime;

        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> messageCache = new Dictionary<(Type, string, int), MethodInfo>();
        private static List<MonoBehaviour> deferred;   // set while a scene is being built

        // ---- host entry points ----

        /// <summary>Destroys every object and scene (see DestroyAll), forgets registered scenes and prefabs, resets Time and re-reads PlayerPrefs.</summary>
        public static void Reset()
        {
            deferred = null;
            DestroyAll();
            gameObjects.Clear();
            behaviours.Clear();
            pendingStarts.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            Animator.ResetAll();
            UI.GraphicRaycaster.UnderPointer = null;
            SceneManager.ResetAll();
            Resources.ClearCache();
            Time.Reset();
            RealTime = 0;
            QuitRequested = false;
            Debug.ErrorCount = 0;
            PlayerPrefs.Reload();
        }

        /// <summary>Registers the code that builds a scene when it is loaded by name.</summary>
        public static void RegisterScene(string name, Action build)
        {
            SceneManager.builders[name] = build;
        }

        /// <summary>
        /// Registers the code that makes the prefabs under a Resources folder (no prefab files exist
        /// here): build gets the path and gives the prefab's root object, or null.
        /// </summary>
        public static void RegisterPrefabs(string folder, Func<string, GameObject> build)
        {
            Resources.prefabBuilders[folder] = build;
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.frameCount++;
            RealTime += FrameStep;
            Time.frameDelta = FrameStep * Time.timeScale;
            Time.scaledTime += Time.frameDelta;

            try { BeforeUpdate?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }

            RunStarts();

            while (Time.fixedTimeValue + Time.fixedDeltaTime <= Time.scaledTime + 1e-6)
            {
                Time.fixedTimeValue += Time.fixedDeltaTime;
                Time.inFixedUpdate = true;
                try { Broadcast("FixedUpdate"); }
                finally { Time.inFixedUpdate = false; }
            }

            Broadcast("Update");
            ResumeCoroutines(false);
            Animator.UpdateAll();
            Broadcast("LateUpdate");
            ResumeCoroutines(true);
            coroutines.RemoveAll(c => c.done);

            while (pendingDestroy.Count > 0)
            {
                Object[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in list)
                    DestroyNow(o);
            }

            SceneManager.ProcessOperations();
        }

        /// <summary>Steps frames until the given scaled time has passed (unscaled while Time.timeScale is 0).</summary>
        public static void Run(float seconds)
        {
            RunUntil(() => false, seconds);
        }

        /// <summary>Steps frames until condition is true (checked before each frame); false if maxSeconds passed first.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            double passed = 0;
            while (!condition())
            {
                if (passed + 1e-6 >= maxSeconds)
                    return false;
                Step();
                passed += Time.timeScale > 0f ? Time.frameDelta : FrameStep;
            }
            return true;
        }

        /// <summary>Sends OnApplicationQuit to every live script, destroys every object and saves PlayerPrefs.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.isDestroyed && mb.awoken)
                    SendMessage(mb, "OnApplicationQuit");
            DestroyAll();
            PlayerPrefs.Save();
        }

        /// <summary>The app going to the background (true) or back (false): OnApplicationFocus and OnApplicationPause, in the order a phone sends them.</summary>
        public static void Pause(bool paused)
        {
            if (paused)
            {
                SendToActive("OnApplicationFocus", false);
                SendToActive("OnApplicationPause", true);
            }
            else
            {
                SendToActive("OnApplicationPause", false);
                SendToActive("OnApplicationFocus", true);
            }
        }

        // ---- registry ----

        internal static void Register(GameObject go)
        {
            gameObjects.Add(go);
        }

        internal static void Register(MonoBehaviour mb)
        {
            behaviours.Add(mb);
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            return gameObjects.ToArray();
        }

        /// <summary>Unloads the scenes, the last loaded first, then destroys what is left.</summary>
        private static void DestroyAll()
        {
            SceneManager.UnloadAll();
            DestroyTogether(Roots(null));
        }

        /// <summary>The live root objects of the scene (of every scene when null).</summary>
        internal static List<GameObject> Roots(SceneManagement.SceneData scene)
        {
            return gameObjects.FindAll(go => !go.isDestroyed && go.transform.parent == null && (scene == null || go.scene == scene));
        }

        internal static SceneManagement.SceneData SceneForNewObject()
        {
            return SceneManager.SceneForNewObject();
        }

        internal static void QueueStart(MonoBehaviour mb)
        {
            pendingStarts.Add(mb);
        }

        // ---- scene building: Awake/OnEnable wait until the builder has set every reference ----

        internal static bool DeferActivation(MonoBehaviour mb)
        {
            if (deferred == null)
                return false;
            deferred.Add(mb);
            return true;
        }

        internal static void BuildDeferred(Action build)
        {
            List<MonoBehaviour> outer = deferred;
            List<MonoBehaviour> mine = new List<MonoBehaviour>();
            deferred = mine;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                deferred = outer;
            }
            HashSet<MonoBehaviour> seen = new HashSet<MonoBehaviour>();
            foreach (MonoBehaviour mb in mine)
                if (seen.Add(mb))
                    mb.UpdateActiveState();
        }

        // ---- messages ----

        /// <summary>Calls the script's or asset's own (possibly private, possibly inherited) method of that name; logs what it throws.</summary>
        internal static object SendMessage(Object target, string method, params object[] args)
        {
            MethodInfo m = FindMessage(target.GetType(), method, args.Length);
            if (m == null)
                return null;
            try
            {
                return m.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        internal static bool Receives(Object target, string method, int argCount)
        {
            return FindMessage(target.GetType(), method, argCount) != null;
        }

        private static MethodInfo FindMessage(Type type, string method, int argCount)
        {
            (Type, string, int) key = (type, method, argCount);
            if (messageCache.TryGetValue(key, out MethodInfo found))
                return found;
            found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == method && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
            }
            messageCache[key] = found;
            return found;
        }

        private static void Broadcast(string method)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.running && mb.started && !mb.isDestroyed)
                    SendMessage(mb, method);
        }

        private static void SendToActive(string method, bool arg)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.running && !mb.isDestroyed)
                    SendMessage(mb, method, arg);
        }

        private static void RunStarts()
        {
            while (pendingStarts.Count > 0)
            {
                MonoBehaviour[] list = pendingStarts.ToArray();
                pendingStarts.Clear();
                foreach (MonoBehaviour mb in list)
                {
                    if (mb.isDestroyed || !mb.running || mb.started)
                        continue;
                    mb.started = true;
                    if (SendMessage(mb, "Start") is IEnumerator routine)
                        mb.StartCoroutine(routine);
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        /// <summary>Stops the owner's coroutines running routine, or all of them when routine is null.</summary>
        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == owner && (routine == null || co.routine == routine))
                    co.Stop();
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (co.Ready(endOfFrame))
                    co.Step();
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj)
        {
            if (!pendingDestroy.Contains(obj))
                pendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            if (obj is GameObject go)
                DestroyTogether(new List<GameObject> { go });
            else if (obj is Component c && c.gameObject != null)
                DestroyComponent(c);
            else
                obj.isDestroyed = true;
        }

        /// <summary>
        /// Destroys these objects with their children, together as a scene unload or the app's end
        /// does: every script of them gets OnDisable before any gets OnDestroy.
        /// </summary>
        internal static void DestroyTogether(List<GameObject> roots)
        {
            List<GameObject> tree = new List<GameObject>();
            foreach (GameObject root in roots)
                root.CollectTree(tree);
            foreach (GameObject go in tree)
                go.beingDestroyed = true;
            foreach (GameObject go in tree)
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb)
                        mb.Disable();
            foreach (GameObject go in tree)
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !mb.isDestroyed)
                        SendMessage(mb, "OnDestroy");
            foreach (GameObject root in roots)
                root.transform.parent?.children.Remove(root.transform);
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components)
                {
                    c.isDestroyed = true;
                    if (c is MonoBehaviour mb)
                        Unregister(mb);
                }
                go.isDestroyed = true;
                gameObjects.Remove(go);
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.Disable();
                if (mb.awoken)
                    SendMessage(mb, "OnDestroy");
                Unregister(mb);
            }
            c.isDestroyed = true;
            c.gameObject.components.Remove(c);
        }

        private static void Unregister(MonoBehaviour mb)
        {
            behaviours.Remove(mb);
            StopCoroutines(mb, null);
        }
    }
}
