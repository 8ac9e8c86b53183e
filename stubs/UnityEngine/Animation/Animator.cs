// Stand-in for the Unity engine (UnityEngine): Animator keeping its parameters and the state played per layer, firing the animation events that the host declares for its states' clips, and AnimatorStateInfo. Animates nothing.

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
    /// back as a true bool. A clone starts with no parameters or states set, and with the clip
    /// events of its original (the controller is shared).
    /// </summary>
    public class Animator : Behaviour
    {
        /// <summary>An animation event of a state's clip, as the clip asset holds it.</summary>
        internal sealed class ClipEvent
        {
            internal int state;          // the state's hash, or that of the trigger or bool leading to it; 0: the default state
            internal float time;         // seconds into the clip
            internal string function;
            internal object parameter;
        }

        /// <summary>A clip playing on a layer: the state and the seconds played.</summary>
        private sealed class Clip
        {
            internal int state;
            internal float time;
        }

        private static readonly List<Animator> playingAnimators = new List<Animator>();

        private List<ClipEvent> clipEvents = new List<ClipEvent>();
        [System.NonSerialized] readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        [System.NonSerialized] readonly Dictionary<int, AnimatorStateInfo> layers = new Dictionary<int, AnimatorStateInfo>();
        [System.NonSerialized] readonly Dictionary<int, Clip> clips = new Dictionary<int, Clip>();
        [System.NonSerialized] bool wasActive;

        public float speed { get; set; } = 1f;

        /// <summary>A stable hash of the name (32-bit FNV-1a of its UTF-8 bytes).</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
                h = (h ^ b) * 16777619;
            return (int)h;
        }

        /// <summary>
        /// Host side (not Unity API): an animation event of a state's clip, as the clip asset holds
        /// it. state names the state, or the trigger or bool whose transition leads to it; null is
        /// the default state, which plays each time the Animator becomes active. When the state is
        /// played on an active and enabled Animator, function is sent to the scripts of its
        /// GameObject (with parameter, if given) once time seconds of the clip have played (scaled
        /// time, times speed), unless another state is played on that layer or the Animator goes
        /// inactive first. Gives the Animator, for the next event.
        /// </summary>
        public Animator AddClipEvent(string state, float time, string function, object parameter = null)
        {
            clipEvents.Add(new ClipEvent { state = state == null ? 0 : StringToHash(state), time = time, function = function, parameter = parameter });
            return this;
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
            StartClip(stateNameHash, layer < 0 ? 0 : layer, true);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            layers.TryGetValue(layerIndex, out AnimatorStateInfo info);
            return info;
        }

        /// <summary>Advances the clips playing by deltaTime seconds, firing their events.</summary>
        public void Update(float deltaTime)
        {
            Advance(deltaTime);
        }

        /// <summary>Blends nothing.</summary>
        public void SetLayerWeight(int layerIndex, float weight) { }

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value)
        {
            bool was = GetBool(id);
            parameters[id] = value;
            if (value && !was)
                StartClip(id, 0, false);
        }
        public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => parameters[id] = value;
        public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => parameters[id] = value;
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id)
        {
            parameters[id] = true;
            StartClip(id, 0, false);
        }

        public bool GetBool(int id) => parameters.TryGetValue(id, out object v) && v is bool b && b;

        // ---- clips and their events ----

        /// <summary>
        /// Starts the state's clip on the layer if the Animator is active and the clip has events. A
        /// state played replaces the clip on its layer; a trigger or bool that leads to no clip
        /// with events leaves it.
        /// </summary>
        private void StartClip(int state, int layer, bool played)
        {
            if (!isActiveAndEnabled)
                return;
            wasActive = true;
            if (!clipEvents.Exists(e => e.state == state))
            {
                if (played)
                    clips.Remove(layer);
                return;
            }
            clips[layer] = new Clip { state = state };
            if (!playingAnimators.Contains(this))
                playingAnimators.Add(this);
        }

        /// <summary>Called as the object's activation changes: an Animator that becomes active starts over from its default state.</summary>
        internal void RefreshActive()
        {
            bool active = isActiveAndEnabled;
            if (active == wasActive)
                return;
            wasActive = active;
            clips.Clear();
            if (active)
                StartClip(0, 0, false);
        }

        private void Advance(float deltaTime)
        {
            foreach (KeyValuePair<int, Clip> entry in new List<KeyValuePair<int, Clip>>(clips))
            {
                Clip clip = entry.Value;
                float from = clip.time;
                clip.time += deltaTime * speed;
                bool more = false;
                foreach (ClipEvent e in clipEvents.ToArray())
                {
                    if (e.state != clip.state || e.time < from)
                        continue;
                    if (e.time >= clip.time)
                    {
                        more = true;
                        continue;
                    }
                    if (!ScriptMessage.Send(gameObject, e.function, e.parameter))
                        Debug.LogError("AnimationEvent '" + e.function + "' has no receiver! Are you missing a component?");
                    // An event may play another state on this layer, or switch the object off.
                    if (!clips.TryGetValue(entry.Key, out Clip now) || now != clip)
                        break;
                }
                if (!more && clips.TryGetValue(entry.Key, out Clip still) && still == clip)
                    clips.Remove(entry.Key);
            }
        }

        /// <summary>Advances every active Animator's clips by the frame's time (called by the host loop after Update).</summary>
        internal static void UpdateAll()
        {
            foreach (Animator a in playingAnimators.ToArray())
            {
                if (a && a.isActiveAndEnabled)
                    a.Advance(Time.deltaTime);
                else
                    a.clips.Clear();
                if (a.clips.Count == 0)
                    playingAnimators.Remove(a);
            }
        }

        internal static void ResetAll()
        {
            playingAnimators.Clear();
        }
    }
}
