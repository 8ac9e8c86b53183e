/*
 * Runs the title menu, where worlds are chosen, created, imported, previewed, forgotten and
 * deleted, and the chosen one is logged into. The selected world lives in
 * GameMaster.PlayFabManager's login details, while previewWorldDetails holds the world shown in
 * the details panel. Tap to play either logs in, through OnLoggedIn to a cloud script version
 * check and on to GameMaster, or opens the create panel with a random name. Asynchronous steps run
 * behind the spinning blocker.
 */
using UnityEngine;
using UnityEngine.UI;
using PlayFab.ClientModels;
using TMPro;

/// <summary>
/// This is the main menu that the user uses to start the application.
/// </summary>
public class UI_TitleScreen : MonoBehaviour
{
	/// <summary>
	/// The app version is appended to this prefix, so each version keeps its own shown flag in
	/// PlayerPrefs.
	/// </summary>
	private const string ppReleaseNotesLastShown = "ReleaseNotesLastShown_";//Each app version has a release notes string so we can have these for every version

	[Header("Hierarchy")]
	[SerializeField]
	private Animator mainAnimator;
	[SerializeField]
	private GameObject tapToPlayHierarchy;

	[Header("PlayFab")]
	[SerializeField]
	private UILocLabelBase playerNameLabel = null;
	[SerializeField]
	private UILocLabelBase playerLevelLabel = null;

	[Header("Accounts")]
	[SerializeField]
	private GameObject[] disableOnNoAccounts;
	[SerializeField]
	private GameObject[] enableOnNoAccounts;
	[SerializeField]
	private GameObject accountsListRoot;

	[Header("World Settings")]
	[SerializeField]
	private GameObject worldSettingsRoot = null;
	[SerializeField]
	private UILocLabelBase worldDetailsText = null;

	[Header("World Import")]
	[SerializeField]
	private GameObject importRoot = null;
	[SerializeField]
	private InputField importInput = null;

	[Header("Create World")]
	[SerializeField]
	private GameObject createRoot = null;
	[SerializeField]
	private UI_WorldNameSelector[] worldName= null;
	[SerializeField]
	private TextMeshProUGUI tmpWorldName;

	/// <summary>
	/// Null until ViewWorld runs; ForgetWorldPressed and DeleteWorldPressed read its world id, so a
	/// world must be viewed first.
	/// </summary>
	private PlayFabManager.PlayFabLoginDetails previewWorldDetails;

	private PlayFabManager.PlayFabLoginDetails SelectedWorld { get { return GameMaster.PlayFabManager.LoginDetails; } }

	private void Start()
	{
		SetSelectedWorld(SelectedWorld);
		accountsListRoot.SetActive(false);

		BGMusicManager.SetMusic(BGMusicManager.Music.Splash);

		RefreshAccountList();

		//Check if there are release notes that have not yet been shown.
		CheckShowReleaseNotes();

		//A login was requested before loading this scene, likely due to clicking a push notification,
		//so we'll show that world's details straight away.
		if (GameMaster.PlayFabManager.LoginDetails != null)
		{
			ViewWorld(GameMaster.PlayFabManager.LoginDetails);
			// previewWorldDetails was just set to these same details, so this refreshes the labels
			// and closes the account list.
			SetSelectedWorld(previewWorldDetails);
		}
	}

	private void Update()
	{
		// One press closes just the top open panel, checked in the order accounts, create, import;
		// the quit confirmation appears only when none of them is open.
		if (Input.GetKeyDown(KeyCode.Escape) && UIMaster.SafeToShowQuitMessage())
		{
			if(accountsListRoot.activeSelf)
			{
				OnCloseAccountMenuPressed();
			}
			else if(createRoot.activeSelf)
			{
				OnCloseCreateWorldPressed();
			}
			else if(importRoot.activeSelf)
			{
				OnCloseImportWorldPressed();
			}
			else
			{
				var popupInfo = new Popup.PopupInfoYesNo(GameMaster.instance.QuitGame);
				popupInfo.titleLabelsID = LocIDs.Generic_Quit;
				popupInfo.messageLabelsID = LocIDs.QuitApp_Confirmation;

				UIMaster.PopupManager.PopupOrQueue(popupInfo);
			}
		}
	}

	/// <summary>
	/// Reflects the selection at the time of the call: with a world selected the first set is on
	/// and the second off, and the reverse with none.
	/// </summary>
	public void RefreshAccountList()
	{
		for (int i = 0; i < disableOnNoAccounts.Length; i++)
		{
			disableOnNoAccounts[i].SetActive(SelectedWorld != null);
		}
		for (int i = 0; i < enableOnNoAccounts.Length; i++)
		{
			enableOnNoAccounts[i].SetActive(SelectedWorld == null);
		}
		
	} 
	#region World

	/// <summary>
	/// Fills four substitutions: name, id, level with XP in brackets such as "5 (40)", and play
	/// time read as ticks, so 36,000,000,000 ticks prints 01:00:00. The argument must not be null.
	/// </summary>
	public void ViewWorld(PlayFabManager.PlayFabLoginDetails _world)
	{
		worldSettingsRoot.SetActive(true);

		previewWorldDetails = _world;

		worldDetailsText.SetNewLocID(LocIDs.Title_WorldDetails, false);
		worldDetailsText.SetSubstituteStrings(new string[] {
			_world.worldName,
			_world.worldId,
			_world.playerLevel.levelForDisplaying + " (" + _world.playerLevel.xp + ")",
			System.TimeSpan.FromTicks(_world.playTime).ToString()
		}, true);
	}

	/// <summary>
	/// A null selection still clears the login details and closes the account list, but the labels
	/// keep their old text.
	/// </summary>
	public void SetSelectedWorld(PlayFabManager.PlayFabLoginDetails _details)
	{
		if(_details != null)
		{
			playerNameLabel.SetTextDirectly(_details.worldName);
			playerLevelLabel.SetTextDirectly(_details.playerLevel.levelForDisplaying);
		}
		
		accountsListRoot.SetActive(false);
		GameMaster.PlayFabManager.SetLoginDetails(_details);
	}

	/// <summary>
	/// Login is only the first step: the blocker message changes, and the cloud script version
	/// request hands success to GameMaster and failure to OnLoginFailed.
	/// </summary>
	private void OnLoggedIn(PlayFab.ClientModels.LoginResult _result)
    {
        UIMaster.SpinningBlocker.Show(LocIDs.LoadingMessage_DownloadingEggs);
    	GameMaster.PlayFabManager.GetCloudScriptVersion(GameMaster.instance.OnPlayFabLoggedIn, OnLoginFailed);
    }
    private void OnLoginFailed(HatchiPlayFabError _e)
    {
        UIMaster.SpinningBlocker.Hide();
	}

	/// <summary>
	/// Clears only the local selection and hides the details panel; unlike DeleteWorld, it leaves
	/// the account itself alone.
	/// </summary>
	private void ForgetWorld()
	{
		GameMaster.PlayFabManager.SetLoginDetails(null);

		worldSettingsRoot.SetActive(false);
	}
#endregion World

#region Create World

	/// <summary>
	/// Joins the selector values in order, spaced only between parts when asked: "Big", "Blue" and
	/// "Moon" give BigBlueMoon, or Big Blue Moon with spaces.
	/// </summary>
	private string GetWorldName(bool _addSpaces = false)
	{
		string worldName = string.Empty;
		for (int i = 0; i < this.worldName.Length; i++)
		{
			worldName += this.worldName[i].Value;

			if (_addSpaces && i < this.worldName.Length - 1)
			{
				worldName += " ";
			}
		}

		return worldName;
	}

	/// <summary>
	/// The details come from the lambda in CreateNewWorldPressed, so the new world is selected and
	/// logged into with the same object that created it; the blocker stays up into the resume
	/// login.
	/// </summary>
	private void CreateWorldSuccess(PlayFab.ClientModels.RegisterPlayFabUserResult _result, PlayFabManager.PlayFabLoginDetails _details)
	{
		SetSelectedWorld(_details);

		OnResumeWorldButtonPressed();

		createRoot.SetActive(false);
	}
	/// <summary>
	/// The create panel stays open, so the player can try again.
	/// </summary>
	private void CreateWorldFailed(HatchiPlayFabError _error)
	{
		UIMaster.SpinningBlocker.Hide();

		HatchiErrorUtils.DisplayError(_error);
	}

	#endregion Create World

#region Import World

	/// <summary>
	/// Selects whatever login details the manager holds after the login, then restores the title
	/// screen.
	/// </summary>
	private void ImportWorldSuccess(PlayFab.ClientModels.LoginResult _result, PlayFabManager.PlayFabLoginDetails _details)
	{
		importRoot.SetActive(false);

		mainAnimator.SetBool("Hide", false);
		tapToPlayHierarchy.SetActive(true);

		SetSelectedWorld(GameMaster.PlayFabManager.LoginDetails);
	}

	private void ImportWorldFailed(HatchiPlayFabError _error)
	{
	}

	#endregion Import World

	#region Preview World

	/// <summary>
	/// Login failure and deletion failure share FailedToDeleteAccount, and the blocker stays up
	/// until one of the three outcomes hides it.
	/// </summary>
	public void DeleteWorld()
	{
		UIMaster.SpinningBlocker.Show(LocIDs.None);

		// Login with this info and delete it since we are about to delete it.
		GameMaster.PlayFabManager.Login(previewWorldDetails, (_loginResult) =>
		{
			GameMaster.PlayFabManager.DeleteAccount((_r) =>
			{
				WorldDeleted();
			}, (_e) =>
			{
				FailedToDeleteAccount(_e);
			});
		}, (_e) =>
		{
			FailedToDeleteAccount(_e);
		});
	}

	/// <summary>
	/// Clears the selection whichever world was deleted, so the player must choose a world again.
	/// </summary>
	private void WorldDeleted()
	{
		GameMaster.PlayFabManager.SetLoginDetails(null);

		worldSettingsRoot.SetActive(false);

		accountsListRoot.SetActive(false);

		UIMaster.SpinningBlocker.Hide();
	}

	private void FailedToDeleteAccount(HatchiPlayFabError _e)
	{
		UIMaster.SpinningBlocker.Hide();

		HatchiErrorUtils.DisplayError(_e);
	}
	#endregion Preview World

	#region Menu Buttons

	public void OnAccountMenuPressed()
	{
		accountsListRoot.SetActive(true);
	}
	public void OnCloseAccountMenuPressed()
	{
		accountsListRoot.SetActive(false);
	}

	/// <summary>
	/// Passes the previewed world id both as message text and as the popup's requirement string.
	/// </summary>
	public void ForgetWorldPressed()
	{
		UIMaster.PopupManager.PopupOrQueue(new Popup.PopupInfoInputString(
			_data => { ForgetWorld(); },
			null)
		{
			titleLabelsID = LocIDs.Popup_ForgetWorld_Title,
			messageLabelsID = LocIDs.Popup_ForgetWorld_Body,
			messageSubstrings = new string[] { previewWorldDetails.worldId },
			requirementString = previewWorldDetails.worldId,
			confirmData = new Popup.PopupCallbackData(LocIDs.Popup_ForgetWorld_Title),
		});
	}

	public void CreateNewWorldPressed()
	{
		UIMaster.SpinningBlocker.Show(LocIDs.LoadingMessage_DownloadingEggs);

		// The name is joined without spaces for the account, while the create panel shows the
		// spaced form.
		PlayFabManager.PlayFabLoginDetails newWorldDetails = GameMaster.PlayFabManager.CreateAccountDetails(GetWorldName());

		GameMaster.PlayFabManager.CreateAccount(newWorldDetails, (_r) => { CreateWorldSuccess(_r, newWorldDetails); }, CreateWorldFailed);
	}

	#endregion Menu Buttons

	#region Import World

	public void OnImportWorldPressed()
	{
		mainAnimator.SetBool("Hide", true);

		accountsListRoot.SetActive(false);
		importRoot.SetActive(true);
		tapToPlayHierarchy.SetActive(false);
	}

	/// <summary>
	/// A new details object is built from the typed world id; on success ImportWorldSuccess
	/// receives the manager's login details, read when the callback runs.
	/// </summary>
	public void OnImportWorldConfirmPressed()
	{
		PlayFabManager.PlayFabLoginDetails details = new PlayFabManager.PlayFabLoginDetails();
		details.worldId = importInput.text;
		details.password = "YOUR_ACCOUNT_PASSWORD";

		GameMaster.PlayFabManager.Login(details, (_r) => { ImportWorldSuccess(_r, GameMaster.PlayFabManager.LoginDetails); }, ImportWorldFailed);
	}
	#endregion Import World

	#region Preview World

	public void DeleteWorldPressed()
	{
		//You really don't want to delete the demo world.
		if (previewWorldDetails.worldId == PlayFabManager.DemoWorldDetails.worldId)
		{
			// The demo world is matched by id and never reaches the delete confirmation.
			UIMaster.PopupManager.PopupOrQueue(new Popup.PopupInfo() { messageLabelsID = LocIDs.Title_CantDeleteDemoWorld });
			return;
		}

		UIMaster.PopupManager.PopupOrQueue(new Popup.PopupInfoYesNo(
			_data => { DeleteWorld(); },
			null)
		{
			titleLabelsID = LocIDs.Popup_DeleteWorld_Title,
			messageLabelsID = LocIDs.Popup_DeleteWorld_Body,
			messageSubstrings = new string[] { previewWorldDetails.worldId },
		});
	}

	#endregion Preview World

	public void OnTapToPlayPressed()
	{
		// A selected world resumes straight away; without one, the title hides and the create
		// panel opens with a freshly shuffled name.
		if(SelectedWorld != null)
		{
			OnResumeWorldButtonPressed();
		}
		else
		{
			mainAnimator.SetBool("Hide", true);
			tapToPlayHierarchy.SetActive(false);

			OnWorldNameShufflePressed();
			createRoot.SetActive(true);
		}		
	}

	/// <summary>
	/// Hides the title parts and logs into SelectedWorld behind the blocker, continuing in
	/// OnLoggedIn or OnLoginFailed.
	/// </summary>
	public void OnResumeWorldButtonPressed()
	{
		accountsListRoot.SetActive(false);

		tapToPlayHierarchy.SetActive(false);

		mainAnimator.SetBool("Hide", true);

		UIMaster.SpinningBlocker.Show(LocIDs.LoadingMessage_CheckingForEggs);

		GameMaster.PlayFabManager.Login(SelectedWorld, OnLoggedIn, OnLoginFailed);
	}

	public void OnCloseCreateWorldPressed()
	{
		mainAnimator.SetBool("Hide", false);
		createRoot.SetActive(false);
		tapToPlayHierarchy.SetActive(true);
	}

	public void OnCloseImportWorldPressed()
	{
		mainAnimator.SetBool("Hide", false);
		importRoot.SetActive(false);
		tapToPlayHierarchy.SetActive(true);
	}

	//Called from button presses.
	public void LoadDemoWorld()
	{
		// Selecting first makes SelectedWorld non-null, so OnTapToPlayPressed takes the resume
		// path and logs into the demo world.
		SetSelectedWorld(PlayFabManager.DemoWorldDetails);
		OnTapToPlayPressed();
	}

	public void OnWorldNameShufflePressed()
	{
		for (int i = 0; i < worldName.Length; i++)
		{
			worldName[i].RandomizeSelectedOption();
		}

		OnWorldNameChanged();
    }

	public void OnWorldNameChanged()
	{
		tmpWorldName.text = GetWorldName(true);
	}

	public void ShowFAQs()
	{
		HelpshiftManager.Instance.ShowFAQs(HelpshiftManager.HelpshiftPopupType.FAQs);
	}
	public void ShowPrivacy()
	{
		UIMaster.PopupManager.PopupOrQueue(new Popup.PopupInfo() { popupId = Popup.PopupIDs.PrivacyPolicy });
	}
	public void ShowTerms()
	{
		UIMaster.PopupManager.PopupOrQueue(new Popup.PopupInfo() { popupId = Popup.PopupIDs.TermsOfService });
	}	

	#region Hatchiverse Release Manager

	/// <summary>
	/// The release notes show by themselves once for each app version, until they are closed.
	/// </summary>
	private void CheckShowReleaseNotes()
	{
		// Only the key's presence matters; the stored value is not read.
		if (!PlayerPrefs.HasKey(ppReleaseNotesLastShown + Application.version))
		{
			ShowReleaseNotes();
		}
	}

	public void ShowReleaseNotes()
	{
		// The shown flag is written only in the close callback, so notes left unclosed appear
		// again at the next launch. The settings panel opens the same popup without this callback.
		UIMaster.PopupManager.PopupOrQueue(new Popup.PopupInfo(_data => { ReleaseNotesClosed(); }) { popupId = Popup.PopupIDs.ReleaseNotes });
	}

	private void ReleaseNotesClosed()
	{
		PlayerPrefs.SetInt(ppReleaseNotesLastShown + Application.version, 1);
		// Saving now writes the flag to disk without waiting for the app to quit.
		PlayerPrefs.Save();
	}
	#endregion
}
