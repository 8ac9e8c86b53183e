// Stand-in for the Unity engine (UnityEngine): Time, advanced by EngineHost.Step with a fixed step (not the wall clock).
namespace UnityEngine
{
    public static class Time
    {
        internal static double scaledTime;
        internal static double fixedTimeValue;
        internal static float frameDelta;
        internal static int frameCount;
        internal static bool inFixedUpdate;

        /// <summary>Scaled seconds since the start (the fixed-step time during FixedUpdate).</summary>
        public static float time
        {
            get { return (float)(inFixedUpdate ? fixedTimeValue : scaledTime); }
        }

        /// <summary>Scaled seconds of this frame (fixedDeltaTime during FixedUpdate).</summary>
        public static float deltaTime
        {
            get { return inFixedUpdate ? fixedDeltaTime : frameDelta; }
        }

        public static float fixedDeltaTime
        {
            get { return 0.02f; }
        }

        public static float fixedTime
        {
            get { return (float)fixedTimeValue; }
        }

        public static float timeScale { get; set; } = 1f;

        internal static void Reset()
        {
            scaledTime = 0;
            fixedTimeValue = 0;
            frameDelta = 0f;
            frameCount = 0;
            inFixedUpdate = false;
            timeScale = 1f;
        }
    }
}
