// Stand-in for the Unity engine (UnityEngine): the Keyframe value type (a key of an AnimationCurve).

namespace UnityEngine
{
    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        public float time;
        public float value;
        /// <summary>Slope arriving at this key.</summary>
        public float inTangent;
        /// <summary>Slope leaving this key.</summary>
        public float outTangent;
    }
}
