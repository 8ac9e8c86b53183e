// Stand-in for the Unity engine (UnityEngine): AudioListener, AudioSource settings and AudioRolloffMode as plain values. Plays no sound.

namespace UnityEngine
{
    public enum AudioRolloffMode { Linear = 1 }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public float spatialBlend { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public AudioRolloffMode rolloffMode { get; set; }
        public float maxDistance { get; set; } = 500f;
    }
}
