/*
 * Keeps one background music mode playing at a time: changing mode stops every tracked AudioObject
 * and starts the clips listed for the new mode. All state is static, namely the current mode and
 * the list of clips started for it, which SetPaused walks to pause or resume them together. A call
 * with the mode already set changes nothing, so the playing clips keep their position.
 */
using ClockStone;
using System.Collections.Generic;
using UnityEngine;

public class BGMusicManager
{
    public enum Music
    {
        None,
        Splash,
        Outdoor,
        Indoor,
        MinigameDanceParty,
        CustomiseWardrobe,
        MinigameEggSitting,
        MinigameSelect,
        MinigameFruit,
        CodeScanScreen,
        CameraScanning
    }

    /// <summary>
    /// Starts as None, so a first SetMusic(Music.None) is a no-op.
    /// </summary>
    static Music music = Music.None;

    static List<AudioObject> audioClips = new List<AudioObject>();

    public static void SetMusic(Music _music)
    {
        if (music != _music)
        {
            // Entries may be null or may test as null later, so each is checked before Stop.
            for (int i = 0; i < audioClips.Count; i++)
            {
                if (audioClips[i] != null)
                {
                    audioClips[i].Stop();
                }
            }
            // Cleared after stopping so the list holds only clips of the new mode.
            audioClips.Clear();

            // Set before the switch so AddPlayingAudio's error log names the new mode.
            music = _music;

            switch (music)
            {
                case Music.None:
                    break;
                case Music.Splash:
                    // The splash clip starts at full volume, with no fade-in.
                    AddPlayingAudio("Music_Splash", false);
                    break;
                case Music.Outdoor:
                    AddPlayingAudio("Music_Island_Melody");
                    AddPlayingAudio("Music_Island_Harmony");
                    AddPlayingAudio("Amb_Island");
                    AddPlayingAudio("Amb_BirdCalls");
                    break;
                case Music.Indoor:
                    AddPlayingAudio("Music_Indoor_Melody");
                    AddPlayingAudio("Music_Indoor_Harmony");
                    break;
                case Music.MinigameDanceParty:
                    AddPlayingAudio("Music_Minigame_Dancing");
                    break;
                case Music.CustomiseWardrobe:
                    AddPlayingAudio("Music_Wardrobe_Lp");
                    break;
                // Egg sitting silences the previous music and starts nothing.
                case Music.MinigameEggSitting:
                    break;
                case Music.MinigameSelect:
                    AddPlayingAudio("Music_Wardrobe_Lp");
                    break;
                case Music.MinigameFruit:
                    AddPlayingAudio("Music_MG_Fruit_Lp");
                    break;
                case Music.CodeScanScreen:
                    AddPlayingAudio("Music_Wardrobe_Lp");
                    break;
                case Music.CameraScanning:
                    AddPlayingAudio("Scan_Scanning_Lp");
                    break;
                default:
                    // Only reached by an out-of-range cast value; by then the old clips are
                    // stopped and music already holds the bad value.
                    throw new UnityException("Unhandled Music type " + music);
            }
        }
    }

    static void AddPlayingAudio(string _audio, bool _fadeIn = true)
    {
        // A clip that fails to play is logged and not tracked, so it is never stopped or paused
        // here.
        var l_audio = AudioController.Play(_audio);
        if (l_audio != null)
        {
            if (_fadeIn)
            {
                l_audio.FadeIn(0.5f);
            }
            audioClips.Add(l_audio);
        }
        else
        {
            Debug.LogError("ERROR adding '" + _audio + "' while setting BgMusic to '" + music + "'");
        }
    }

    /// <summary>
    /// Pauses or resumes only the tracked clips; the mode is unchanged, so a later SetMusic still
    /// stops paused clips.
    /// </summary>
    public static void SetPaused(bool _pause)
    {
        for (int i = 0; i < audioClips.Count; i++)
        {
            if (audioClips[i] != null)
            {
                if (_pause)
                {
                    audioClips[i].Pause();
                }
                else
                {
                    audioClips[i].Unpause();
                }
            }
        }
    }
}
