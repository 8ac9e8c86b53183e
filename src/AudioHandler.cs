/*
 * Gives UI and animation events simple methods that play, stop or react to named sounds through
 * the static AudioController. Most play a fixed clip name, while the Custom methods take the name
 * as an argument. Custom_Spatial_Audio also turns the returned source into fully 3D sound around
 * this object.
 */
using ClockStone;
using UnityEngine;

public class AudioHandler : MonoBehaviour
{
	public void Select()
	{
		AudioController.Play("UI_Select");
	}

	public void SelectCostume()
	{
		AudioController.Play("UI_Select_Costume");
	}

	public void Back()
	{
		AudioController.Play("UI_Back");
	}

	public void Tick()
	{
		// Plays the same clip as Select, not UI_Tick, which has its own method below.
		AudioController.Play("UI_Select");
	}

	public void Tab()
	{
		AudioController.Play("UI_Tab");
	}

	public void TabMinor()
	{
		AudioController.Play("UI_Tab_Minor");
	}

	public void Custom(string audioToPlay)
	{
		AudioController.Play(audioToPlay);
	}

	public void CustomStop(string audioToStop)
	{
		AudioController.Stop(audioToStop);
	}

	public void CustomSpatialAudio(string audioToPlay)
	{
		// Unlike Custom_Spatial_Audio, passes no transform and changes no source settings.
		AudioController.Play(audioToPlay);
	}

	public void UI_In()
	{
		AudioController.Play("UI_In");
	}

	public void UI_Out()
	{
		AudioController.Play("UI_Out");
	}

	public void UI_Off()
	{
		AudioController.Play("UI_Off");
	}

	public void UI_Tick()
	{
		AudioController.Play("UI_Tick");
	}

	public void UI_Purchase()
	{
		AudioController.Play("UI_Purchase");
	}

	public void VO_HatchiBirthday()
	{
		AudioController.Play("VO_HatchiBirthday");
	}

	public void VO_Hatch_Wheee()
	{
		AudioController.Play("VO_Hatch_Wheee");
	}

	public void VO_Hatch_Land()
	{
		// Plays no sound; it passes the landing to the active minigame, which must be a
		// MinigameHatching or the cast throws.
		if (MinigameManager.CurrentMinigameBase)
		{
			((MinigameHatching)MinigameManager.CurrentMinigameBase).HatchimalHasLanded();
		}
	}

	public void Building_ArriveIndoor()
	{
		// Plays at the controller's own transform, not at this object.
		AudioController.Play("Building_ArriveIndoor", AudioController.Instance.transform);
	}

	public void Building_ArriveOutdoor()
	{
		AudioController.Play("Building_ArriveOutdoor", AudioController.Instance.transform);
	}

	public void Building_ToIndoor()
	{
		AudioController.Play("Building_ToIndoor", AudioController.Instance.transform);
	}

	public void Building_ToOutdoor()
	{
		AudioController.Play("Building_ToOutdoor", AudioController.Instance.transform);
	}

	public void Stop_Habitat_Amb()
	{
		AudioController.StopCategory("Ambience_Habitats", 0f);
	}

	public void Custom_Spatial_Audio(string audioToPlay)
	{
		AudioObject audioObject = AudioController.Play(audioToPlay, base.transform);
		// The clip may fail to play or lack a source, so settings are applied only when both
		// exist.
		if (!(audioObject == null) && !(audioObject.primaryAudioSource == null))
		{
			audioObject.primaryAudioSource.spatialBlend = 1f;
			audioObject.primaryAudioSource.dopplerLevel = 0f;
			audioObject.primaryAudioSource.rolloffMode = AudioRolloffMode.Linear;
			// Fully 3D with no Doppler pitch shift; volume falls linearly to zero at the
			// database's rolloff distance.
			audioObject.primaryAudioSource.maxDistance = DataLoader.CharacterDatabase.talkingAudio3DRolloff;
		}
	}
}
