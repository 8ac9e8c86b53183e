using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Music and sound effects on or off, each kept between runs in PlayerPrefs (both start on), and
/// set as the music and sound-effect volumes of the game's audio mixer, which every sound plays
/// through: a choice holds for every later sound until it is toggled again.
/// </summary>
public class AudioMixerControl : MonoBehaviour
{
    private const string musicEnabledKey = "AudioMusicEnabled";
    private const string sfxEnabledKey = "AudioSFXEnabled";

    /// <summary>Mixer volumes in decibels: full, and the mixer's silence.</summary>
    private const float volumeOn = 0f;
    private const float volumeOff = -80f;

    /// <summary>The mixer's exposed volume parameters.</summary>
    private const string musicVolumeParameter = "MusicVolume";
    private const string sfxVolumeParameter = "SFXVolume";

    [SerializeField] private AudioMixer mixer = null;

    public void Init()
    {
        Apply();
    }

    public bool IsMusicEnabled()
    {
        return PlayerPrefs.GetInt(musicEnabledKey, 1) != 0;
    }

    public bool IsSFXEnabled()
    {
        return PlayerPrefs.GetInt(sfxEnabledKey, 1) != 0;
    }

    public void ToggleMusic()
    {
        PlayerPrefs.SetInt(musicEnabledKey, IsMusicEnabled() ? 0 : 1);
        PlayerPrefs.Save();
        Apply();
    }

    public void ToggleSFX()
    {
        PlayerPrefs.SetInt(sfxEnabledKey, IsSFXEnabled() ? 0 : 1);
        PlayerPrefs.Save();
        Apply();
    }

    private void Apply()
    {
        mixer.SetFloat(musicVolumeParameter, IsMusicEnabled() ? volumeOn : volumeOff);
        mixer.SetFloat(sfxVolumeParameter, IsSFXEnabled() ? volumeOn : volumeOff);
    }
}
