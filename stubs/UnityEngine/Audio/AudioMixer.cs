// Stand-in for the Unity engine (UnityEngine.Audio): AudioMixer, the mixer asset that every sound plays through. Keeps its exposed parameters (volumes in decibels) and logs each change; mixes nothing.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            Debug.Log("Audio mixer: " + name + " " + value + " dB");
            return true;
        }

        /// <summary>False for a parameter that was never set.</summary>
        public bool GetFloat(string name, out float value)
        {
            return parameters.TryGetValue(name, out value);
        }
    }
}
