// Stand-in for ClockStone Audio Toolkit: AudioController, which plays sounds by name. Plays nothing; keeps what was played and not stopped, and logs it.
using System.Collections.Generic;
using UnityEngine;

namespace ClockStone
{
    public class AudioController : SingletonMonoBehaviour<AudioController>
    {
        readonly List<AudioObject> playing = new List<AudioObject>();

        public static AudioObject Play(string audioID)
        {
            return Play(audioID, null, 1f, 0f);
        }

        public static AudioObject Play(string audioID, Transform parentObj)
        {
            return Play(audioID, parentObj, 1f, 0f);
        }

        /// <summary>
        /// Starts the named sound as a new AudioObject under parentObj (under the controller when
        /// null). An empty name plays nothing and gives null.
        /// </summary>
        public static AudioObject Play(string audioID, Transform parentObj, float volume, float delay = 0f)
        {
            if (string.IsNullOrEmpty(audioID))
            {
                Debug.LogWarning("AudioController: no audio item named '" + audioID + "'");
                return null;
            }

            AudioController controller = Instance;
            GameObject go = new GameObject("AudioObject " + audioID);
            go.transform.SetParent(parentObj != null ? parentObj : controller.transform, false);
            AudioObject audio = go.AddComponent<AudioObject>();
            audio.Init(audioID, volume, go.AddComponent<AudioSource>());
            controller.playing.Add(audio);
            Debug.Log("Sound: " + audioID + (delay > 0f ? " (after " + delay + "s)" : ""));
            return audio;
        }

        public static void Stop(string audioID)
        {
            foreach (AudioObject audio in Instance.Playing())
            {
                if (audio.audioID == audioID)
                {
                    audio.Stop();
                }
            }
        }

        /// <summary>
        /// The stand-in knows no categories, so nothing is stopped.
        /// </summary>
        public static void StopCategory(string categoryName, float fadeOut)
        {
            Debug.Log("Sound category stopped: " + categoryName);
        }

        public static bool IsPlaying(string audioID)
        {
            return Instance.Playing().Exists(a => a.audioID == audioID);
        }

        /// <summary>
        /// The stand-in keeps no items: each call gives a blank one, as nothing reads an item back.
        /// </summary>
        public static AudioItem GetAudioItem(string audioID)
        {
            return new AudioItem();
        }

        public static void SetGlobalVolume(float volume)
        {
            Debug.Log("Sound volume: " + volume);
        }

        internal void Remove(AudioObject audio)
        {
            playing.Remove(audio);
        }

        /// <summary>
        /// The sounds still playing: a sound ends when stopped or when its object is destroyed.
        /// </summary>
        List<AudioObject> Playing()
        {
            playing.RemoveAll(a => a == null);
            return new List<AudioObject>(playing);
        }
    }
}
