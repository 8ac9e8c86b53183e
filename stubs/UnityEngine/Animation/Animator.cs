// Stand-in for the Unity engine (UnityEngine): Animator keeping its parameters and the state played per layer, and AnimatorStateInfo. Animates nothing.

using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        /// <summary>As given to Play (0 by default); time does not move it.</summary>
        public float normalizedTime { get; internal set; }
    }

    /// <summary>
    /// Parameters are kept by hash, so a value set by name reads back by its hash. A trigger reads
    /// back as a true bool. A clone starts with no parameters or states set.
    /// </summary>
    public class Animator : Behaviour
    {
        [System.NonSerialized] readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        [System.NonSerialized] readonly Dictionary<int, AnimatorStateInfo> layers = new Dictionary<int, AnimatorStateInfo>();

        public float speed { get; set; } = 1f;

        /// <summary>A stable hash of the name (32-bit FNV-1a of its UTF-8 bytes).</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
                h = (h ^ b) * 16777619;
            return (int)h;
        }

        public void Play(string stateName) => Play(StringToHash(stateName), -1, float.NegativeInfinity);
        public void Play(int stateNameHash) => Play(stateNameHash, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);

        /// <summary>Layer -1 means layer 0; a normalizedTime of -infinity (the default) starts at 0.</summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            layers[layer < 0 ? 0 : layer] = new AnimatorStateInfo
            {
                normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime,
            };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            layers.TryGetValue(layerIndex, out AnimatorStateInfo info);
            return info;
        }

        /// <summary>Nothing to advance: states and parameters stay as set.</summary>
        public void Update(float deltaTime) { }

        /// <summary>Blends nothing.</summary>
        public void SetLayerWeight(int layerIndex, float weight) { }

        public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => parameters[id] = value;
        public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => parameters[id] = value;
        public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => parameters[id] = value;
        public void SetTrigger(string name) => parameters[StringToHash(name)] = true;
        public void SetTrigger(int id) => parameters[id] = true;

        public bool GetBool(int id) => parameters.TryGetValue(id, out object v) && v is bool b && b;
    }
}
