/*
 * Backs a settings panel whose buttons call its public methods. Audio and haptics toggles change
 * the shared systems and then redraw the muted markers from their state. LoadDemoWorld and
 * FactoryReset change login details or saved data before returning to the menu scene. FAQ, privacy
 * and terms requests are forwarded to the title screen.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class UI_Settings : MonoBehaviour
{
    [Header("Showcase Demo Mode")]
    [SerializeField]
    private GameObject[] disableInShowcaseDemoMode = null;
    [SerializeField]
    private GameObject[] enableInShowcaseDemoMode = null;
    [SerializeField]
    private GameObject demoWorldButton = null;

	[Header("Audio")]
	[SerializeField]
	private GameObject musicMutedHierarchy = null;
	[SerializeField]
	private GameObject sfxMutedHierarchy = null;
	[SerializeField]
	private GameObject hapticsMutedHierarchy = null;
	[SerializeField]
	private SuperButton hapticsButton = null;

	private void Awake()
    {
        // The flag is fixed at false, so the first array's objects are switched on and the
        // second's switched off; both arrays must be assigned.
        bool showcaseDemoMode = false;
        for (int i = 0; i < disableInShowcaseDemoMode.Length; i++)
        {
            disableInShowcaseDemoMode[i].SetActive(!showcaseDemoMode);
        }
        for (int i = 0; i < enableInShowcaseDemoMode.Length; i++)
        {
            enableInShowcaseDemoMode[i].SetActive(showcaseDemoMode);
        }
    }

	private void OnEnable()
	{
		RefreshAudioAndHapticsUI();
	}

	//Called from button presses.
	public void RestorePurchases()
    {
    }

    //Called from button presses.
    public void DeletePlayerPrefs()
    {
        SceneHandlingManager.DeleteAndResetGame();
    }
	public void ShowReleaseNotes()
	{
		UIMaster.PopupManager.PopupOrQueue(new Popup.PopupInfo() { popupId = Popup.PopupIDs.ReleaseNotes });
	}
	public void HatchEgg()
	{
		UIMaster.DebugUI.HatchingMinigame();
		PanelManager.Instance.DisableScreenInstant(PanelID.Settings);
	}

	/// <summary>
	/// Redraws from the live settings rather than local flags, so it is right after each toggle and
	/// each re-enable; the haptics button is disabled on devices without support.
	/// </summary>
	private void RefreshAudioAndHapticsUI()
	{
		musicMutedHierarchy.SetActive(!GameMaster.AudioMixerControl.IsMusicEnabled());
		sfxMutedHierarchy.SetActive(!GameMaster.AudioMixerControl.IsSFXEnabled());

		hapticsButton.interactable = Haptics.DoesDeviceSupportHaptics();
		hapticsMutedHierarchy.SetActive(!Haptics.AreHapticsEnabled());
	}

	public void ToggleMusic()
	{
		GameMaster.AudioMixerControl.ToggleMusic();
		RefreshAudioAndHapticsUI();
	}
	public void ToggleSFX()
	{
		GameMaster.AudioMixerControl.ToggleSFX();
		RefreshAudioAndHapticsUI();
	}
	public void ToggleHaptics()
	{
		Haptics.SetHapticsEnabled(!Haptics.AreHapticsEnabled());
		RefreshAudioAndHapticsUI();
	}

	public void ReturnToTitle()
    {
        UIMaster.MainMenu.QuitToTitleRequested();
    }

	public void LoadDemoWorld()
	{
		// Login details are set before the scene change, so the title screen's Start finds them
		// and opens the demo world's details.
		GameMaster.PlayFabManager.SetLoginDetails(PlayFabManager.DemoWorldDetails);
		SceneHandlingManager.ReturnToMenu();
	}

	public void FactoryReset()
	{
		SaveDataHandler.DeleteGlobalData();
		SceneHandlingManager.ReturnToMenu();
	}

	public void ShowFAQs()
	{
		UIMaster.TitleScreen.ShowFAQs();
	}
	public void ShowPrivacy()
	{
		UIMaster.TitleScreen.ShowPrivacy();
	}
	public void ShowTerms()
	{
		UIMaster.TitleScreen.ShowTerms();
	}

	public void TransferWorld()
	{
		// Reads the current login details' world id, so a world must be selected.
		UIMaster.PopupManager.PopupOrQueue(new Popup_WorldID.WorldIDPopupInfo(GameMaster.PlayFabManager.LoginDetails.worldId)
		{
			titleLabelsID = LocIDs.Popup_TransferWorld_Title,
			messageLabelsID = LocIDs.Popup_TransferWorld_Body,
		});
	}
}
