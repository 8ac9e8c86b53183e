// Stand-in for the Unity engine (UnityEngine): what a coroutine can yield (YieldInstruction, Coroutine, WaitForSeconds, WaitForSecondsRealtime, WaitUntil, WaitForEndOfFrame, CustomYieldInstruction, AsyncOperation); EngineHost runs them.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine; yielding it waits until it has finished.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal object waitFor;            // what the routine yielded last
        internal float resumeTime;          // for WaitForSeconds
        internal Coroutine child;           // nested coroutine being waited for
        internal Coroutine waitingParent;   // coroutine waiting for this one
        internal int steppedFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Stop()
        {
            done = true;
        }

        /// <summary>Runs the routine up to its next yield.</summary>
        internal void Step()
        {
            if (done)
                return;
            steppedFrame = Time.frameCount;
            child = null;
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (done)
                return;
            if (!more)
            {
                done = true;
                Coroutine parent = waitingParent;
                if (parent != null && parent.child == this && !parent.done)
                    parent.Step();
                return;
            }
            waitFor = routine.Current;
            if (waitFor is WaitForSeconds wait)
                resumeTime = Time.time + wait.seconds;
            else if (waitFor is Coroutine co)
                WaitFor(co);
            else if (waitFor is IEnumerator nested && !(waitFor is CustomYieldInstruction))
                WaitFor(EngineHost.StartCoroutine(owner, nested));
        }

        private void WaitFor(Coroutine co)
        {
            if (co == null || co.done)
            {
                waitFor = null;   // already finished: go on next frame
                return;
            }
            child = co;
            co.waitingParent = this;
        }

        /// <summary>Whether what the routine waits for is over (checked once a frame; end-of-frame waits separately).</summary>
        internal bool Ready(bool endOfFrame)
        {
            if (done || child != null)
                return false;
            if (waitFor is WaitForEndOfFrame)
                return endOfFrame;
            if (endOfFrame || steppedFrame == Time.frameCount)
                return false;
            if (waitFor is WaitForSeconds)
                return Time.time + 1e-4f >= resumeTime;
            if (waitFor is CustomYieldInstruction custom)
            {
                try
                {
                    return !custom.keepWaiting;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return false;
                }
            }
            if (waitFor is AsyncOperation op)
                return op.isDone;
            return true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A wait that lasts while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    /// <summary>Waits in unscaled time (EngineHost's frame steps, whatever Time.timeScale is).</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly double endTime;

        public WaitForSecondsRealtime(float time)
        {
            endTime = EngineHost.RealTime + time;
        }

        public override bool keepWaiting
        {
            get { return EngineHost.RealTime < endTime - 1e-6; }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    /// <summary>A background operation (scene load or unload); done once EngineHost has carried it out.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
