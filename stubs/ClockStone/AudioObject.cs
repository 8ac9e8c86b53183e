// Stand-in for ClockStone Audio Toolkit: AudioObject, one sound being played. Plays nothing; logs what a listener would hear.
using UnityEngine;

namespace ClockStone
{
    public class AudioObject : MonoBehaviour
    {
        internal string audioID;
        float _volume = 1f;

        public AudioSource primaryAudioSource { get; private set; }

        public float volume
        {
            get { return _volume; }
        }

        /// <summary>
        /// The stand-in holds no clips, so every sound is 0 seconds long.
        /// </summary>
        public float clipLength
        {
            get { return 0f; }
        }

        public float pitch { get; set; } = 1f;

        internal void Init(string id, float vol, AudioSource source)
        {
            audioID = id;
            _volume = vol;
            primaryAudioSource = source;
        }

        public void Stop()
        {
            Stop(0f);
        }

        /// <summary>
        /// Ends the sound at once (the fade is only logged) and destroys its object.
        /// </summary>
        public void Stop(float fadeOutLength)
        {
            if (AudioController.DoesInstanceExist())
            {
                AudioController.Instance.Remove(this);
            }
            Debug.Log("Sound stopped: " + audioID + (fadeOutLength > 0f ? " (fading " + fadeOutLength + "s)" : ""));
            Destroy(gameObject);
        }

        public void Pause()
        {
            Debug.Log("Sound paused: " + audioID);
        }

        public void Unpause()
        {
            Debug.Log("Sound resumed: " + audioID);
        }

        public void FadeIn(float fadeInTime)
        {
            Debug.Log("Sound fading in: " + audioID + " over " + fadeInTime + "s");
        }
    }
}
