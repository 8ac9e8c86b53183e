using ClockStone;
using UnityEngine;

/// <summary>
/// Music and sound effects on or off, each kept between runs in PlayerPrefs (both start on).
/// Sound off silences the audio controller; music off stops the music category.
/// </summary>
public class AudioMixerControl : MonoBehaviour
{
    private const string musicEnabledKey = "AudioMusicEnabled";
    private const string sfxEnabledKey = "AudioSFXEnabled";

    [SerializeField] private string musicCategory = "Music";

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
        AudioController.SetGlobalVolume(IsSFXEnabled() ? 1f : 0f);
        if (!IsMusicEnabled())
        {
            AudioController.StopCategory(musicCategory, 0f);
        }
    }
}
