// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, the base of the game's scripts: lifecycle messages (Awake, OnEnable, Start, Update, ...) and coroutines. Draws nothing.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool running;   // OnEnable sent, OnDisable not yet
        internal bool started;

        /// <summary>Sends Awake / OnEnable / OnDisable as the object's activation and `enabled` now require.</summary>
        internal void UpdateActiveState()
        {
            if (isDestroyed || gameObject == null)
                return;
            if (EngineHost.DeferActivation(this))
                return;
            bool goActive = gameObject.activeInHierarchy;
            if (goActive && !awoken)
            {
                awoken = true;
                EngineHost.SendMessage(this, "Awake");
                if (isDestroyed)
                    return;
                goActive = gameObject.activeInHierarchy;
            }
            bool shouldRun = goActive && enabled;
            if (shouldRun && !running)
            {
                running = true;
                if (!started)
                    EngineHost.QueueStart(this);
                EngineHost.SendMessage(this, "OnEnable");
            }
            else if (!shouldRun && running)
            {
                running = false;
                EngineHost.SendMessage(this, "OnDisable");
                if (!gameObject.activeInHierarchy)
                    EngineHost.StopCoroutines(this, null);
            }
        }

        /// <summary>OnDisable (if running) and its coroutines stopped, on the way to destruction.</summary>
        internal void Disable()
        {
            if (running)
            {
                running = false;
                EngineHost.SendMessage(this, "OnDisable");
            }
            EngineHost.StopCoroutines(this, null);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                throw new ArgumentNullException("routine");
            if (isDestroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineHost.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
                routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine != null)
                EngineHost.StopCoroutines(this, routine);
        }
    }
}
