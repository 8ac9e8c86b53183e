/*
 * Runs the code-redeem screen, where the player either captures a code with the camera or types it
 * on a keypad, as an egg code or a friend code. Init sets which variant is shown and whether the
 * first-time free-egg choice appears. Button hooks then switch between the camera and manual
 * hierarchies. Both input paths end in HandleCodeSubmit, which shows a spinning blocker and hands
 * the string to the PlayFab manager; the success or failure callback hides the blocker, sends
 * analytics and queues a popup. The isFriendCode flag set by Init picks the validation call, the
 * code length and the return screen, so Init must run before any submit.
 */
using System.Collections;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

public class UI_CodeScanning : MonoBehaviour
{
	/// <summary>
	/// Only the first two values are explicit; the rest count on from 1, so FriendInvalidFormat is
	/// 8.
	/// </summary>
	public enum CodeScanningResults
	{
		CodeRedeemSuccess = 0,
		InvalidCode = 1,
		CodeAlreadyRedeemed,
		NoMoreAttempts,
		ServerError,
		FriendSuccessOneWay,
		FriendSuccessTwoWay,
		FriendAlreadyLinked,
		FriendInvalidFormat
	}

	#region Fields

	#region Serialized

	[Header("Hierarchy")]
	[SerializeField] private Animator codeOptionsAnim;
	[SerializeField] private GameObject[] enableWhenRegularCode;
	[SerializeField] private GameObject[] enableWhenFriendCode;
	[SerializeField] private GameObject howToAnimSmall;
	[SerializeField] private GameObject howToAnimLarge;
	[SerializeField] private SuperButton closeButton;

	[Header("Hierarchy - FTUE Free Code")]
	[SerializeField] private Animator codeOptionsFTUEAnim;
	/// <summary>
	/// Buttons on the first-time choice panel. They are disabled while the free-egg request runs
	/// and re-enabled by Init or on failure.
	/// </summary>
	[SerializeField] private SuperButton[] codeOptionsFTUEButtons;
	[SerializeField] private GameObject ftueBackToCodeOptionsButton;

	[Header("Camera Scanning")]
	[SerializeField] private GameObject[] enableWhenCameraScan;
	[SerializeField] private WebCamTextureToCloudVision camTexture;
	[SerializeField] private Transform scanSubmitButton;
	/// <summary>
	/// Parent that the submit button moves under on narrow (4:3 or lower) screens.
	/// </summary>
	[SerializeField] private Transform scanSubmit43Location;

	[Header("Manual Scanning")]
	[SerializeField] private GameObject[] enableWhenEnterManually;
	/// <summary>
	/// One Text per code slot. Egg codes use every slot but the last; friend codes use them all.
	/// </summary>
	[SerializeField] private Text[] displayedChars;
	[SerializeField] private SuperButton enterManuallyConfirmButton;

	#endregion

	bool isFriendCode;

	/// <summary>
	/// Index of the next slot to fill, kept between 0 and codeLength by AddCharacter and
	/// RemoveCharacter.
	/// </summary>
	int charIdx;

	/// <summary>
	/// With 9 slots, a friend code is 9 characters long and an egg code is 8.
	/// </summary>
	int codeLength { get { return isFriendCode ? displayedChars.Length : displayedChars.Length - 1; } }

	#endregion

	#region Unity Methods

	/// <summary>
	/// Init does not reset this, so the large how-to animation shows only on the first camera
	/// opening for this component's lifetime.
	/// </summary>
	private bool playedLargeAnimOnce = false;

	/// <summary>
	/// Sets up the option panels for the given variant. It also serves as the reset path after a
	/// failed submit, through ResetUI.
	/// </summary>
	public void Init(bool _isFriendCode)
	{
		isFriendCode = _isFriendCode;

		for (int i = 0; i < enableWhenRegularCode.Length; i++)
		{
			enableWhenRegularCode[i].SetActive(!isFriendCode);
		}

		for (int j = 0; j < enableWhenFriendCode.Length; j++)
		{
			enableWhenFriendCode[j].SetActive(isFriendCode);
		}

		// While the free tutorial egg is unclaimed, the first-time choice panel replaces the
		// normal code options.
		bool hasNotOpenedTutorialFreeEgg = !PlayerDataManager.HatchPlayerData.miscData.openedFTUEEgg;

		codeOptionsFTUEAnim.gameObject.SetActive(hasNotOpenedTutorialFreeEgg);
		codeOptionsAnim.gameObject.SetActive(!hasNotOpenedTutorialFreeEgg);

		// Neither the camera nor the manual hierarchy shows until the player picks an option.
		SetCameraEnterManuallyHierachies(false, false);

		howToAnimSmall.SetActive(false);
		howToAnimLarge.SetActive(false);

		ftueBackToCodeOptionsButton.SetActive(hasNotOpenedTutorialFreeEgg);
		// The close button stays disabled until the free egg is claimed, so the player must go
		// through a choice.
		closeButton.interactable = !hasNotOpenedTutorialFreeEgg;

		for (int i = 0; i < codeOptionsFTUEButtons.Length; i++)
		{
			codeOptionsFTUEButtons[i].interactable = true;
		}

		// This compares positions in the aspect-ratio enum, so it matches every entry ordered at
		// or before 4:3 landscape.
		if (AspectRatio.Ratio <= AspectRatio.ASPECT_RATIO.Landscape_4_3)
		{
			// Passing false keeps the button's local layout values relative to the new parent
			// rather than its world position.
			scanSubmitButton.SetParent(scanSubmit43Location, false);
		}
	}

	void SetCameraEnterManuallyHierachies(bool _cameraHierarchyVisible, bool _enterManuallyHierarchyVisible)
	{
		for (int i = 0; i < enableWhenCameraScan.Length; i++)
		{
			enableWhenCameraScan[i].SetActive(_cameraHierarchyVisible);
		}

		// The small how-to animation follows camera mode on and off.
		howToAnimSmall.SetActive(_cameraHierarchyVisible);

		for (int j = 0; j < enableWhenEnterManually.Length; j++)
		{
			enableWhenEnterManually[j].SetActive(_enterManuallyHierarchyVisible);
		}
	}

	void OnEnable()
	{
		BGMusicManager.SetMusic(BGMusicManager.Music.CodeScanScreen);
	}


	/// <summary>
	/// The null check covers disabling while no placement manager exists; outside the outdoor
	/// environment the music is left as it is.
	/// </summary>
	void OnDisable()
	{
		if(GameMaster.PlacementManager != null)
		{
			if(GameMaster.PlacementManager.CurrentEnvironmentType == EnvironmentTypes.Outdoor)
			{
				BGMusicManager.SetMusic(BGMusicManager.Music.Outdoor);
			}
		}
	}

	/// <summary>
	/// Passed to the error display as its callback, so the screen rebuilds for the same code
	/// variant.
	/// </summary>
	void ResetUI()
	{
		Init(isFriendCode);
	}

	#endregion

	#region Code Submition

	public void ScanCodeNow()
	{
		// The first camera-scan object's active state decides which input mode is live, so that
		// array must not be empty.
		if (enableWhenCameraScan[0].activeSelf)
		{
			// The blocker covers the capture. The no-text branch below hides it; otherwise the
			// redeem callbacks do.
			UIMaster.SpinningBlocker.Show();
			camTexture.CaptureNow(SubmitScannedCode);
		}
		else
		{
			SubmitManualCode();
		}
	}

	void SubmitScannedCode()
	{
		if (!string.IsNullOrEmpty(camTexture.lastScannedText))
		{
			HandleCodeSubmit(camTexture.lastScannedText);
		}
		else
		{
			UIMaster.SpinningBlocker.Hide();
			UIMaster.PopupManager.PopupOrQueue(new Popup.PopupInfo(null) { messageLabelsID = LocIDs.CodeScanning_CodeRedeemNoText });
		}
	}

	void SubmitManualCode()
	{
		string builtCode = string.Empty;
		// Joins the first codeLength slots in order. Any empty slot adds nothing to the string.
		for (int i = 0; i < codeLength; i++)
		{
			builtCode += displayedChars[i].text;
		}

		HandleCodeSubmit(builtCode);
	}

	/// <summary>
	/// Both input paths meet here. The friend or egg flag decides which server call runs and which
	/// success callback receives the result.
	/// </summary>
	void HandleCodeSubmit(string _code)
	{
		UIMaster.SpinningBlocker.Show();

		if (isFriendCode)
		{
			GameMaster.PlayFabManager.ValidateFriendCode(_code, FriendRedeemed, CodeFailed);
		}
		else
		{
			GameMaster.PlayFabManager.ValidateEggCode(_code, ValidateCodeSuccess, CodeFailed);
		}
	}

	/// <summary>
	/// Maps the persisted scan count to an analytics bucket. For example, 7 gives Code_Count_07 and
	/// 13 gives Code_Count_11_15, while 0 or below leaves None. The raw count is always sent in the
	/// payload.
	/// </summary>
	void ProcessCodeCountAnalytics()
    {
        int codeCount = PlayerDataManager.HatchPlayerData.playerPrefs.codesScanned;
        SwrveManager.SwrveEvents codeCountEvent = SwrveManager.SwrveEvents.None;
        if (codeCount <= 10)
        {
            switch (codeCount)
            {
                case 1:
                    codeCountEvent = SwrveManager.SwrveEvents.Code_Count_01;
                    break;
                case 2:
                    codeCountEvent = SwrveManager.SwrveEvents.Code_Count_02;
                    break;
                case 3:
                    codeCountEvent = SwrveManager.SwrveEvents.Code_Count_03;
                    break;
                case 4:
                    codeCountEvent = SwrveManager.SwrveEvents.Code_Count_04;
                    break;
                case 5:
                    codeCountEvent = SwrveManager.SwrveEvents.Code_Count_05;
                    break;
                case 6:
                    codeCountEvent = SwrveManager.SwrveEvents.Code_Count_06;
                    break;
                case 7:
                    codeCountEvent = SwrveManager.SwrveEvents.Code_Count_07;
                    break;
                case 8:
                    codeCountEvent = SwrveManager.SwrveEvents.Code_Count_08;
                    break;
                case 9:
                    codeCountEvent = SwrveManager.SwrveEvents.Code_Count_09;
                    break;
                case 10:
                    codeCountEvent = SwrveManager.SwrveEvents.Code_Count_10;
                    break;
            }
        }
        else if(codeCount > 10 && codeCount <= 15)
        {
            codeCountEvent = SwrveManager.SwrveEvents.Code_Count_11_15;
        }
        else if (codeCount > 15 && codeCount <= 20)
        {
            codeCountEvent = SwrveManager.SwrveEvents.Code_Count_16_20;
        }
        else if (codeCount > 20 && codeCount <= 25)
        {
            codeCountEvent = SwrveManager.SwrveEvents.Code_Count_21_25;
        }
        else if (codeCount > 25)
        {
            codeCountEvent = SwrveManager.SwrveEvents.Code_Count_26_Plus;
        }

        Dictionary<string, string> payload = new Dictionary<string, string>()
        {
            {"Code_Count", codeCount.ToString() }
        };
        GameMaster.SwrveManager.SwrveEvent(codeCountEvent, payload);
    }

	void ValidateCodeSuccess(RedeemCodeResult _result)
	{
		UIMaster.SpinningBlocker.Hide();

		// The code and the friend code are stored before branching, so both branches keep them.
		PlayerDataManager.HatchPlayerData.redeemedCodes.Add(_result.code);
		PlayerDataManager.HatchPlayerData.miscData.friendCode = _result.friendCode;

		//If the result is 1, it is a "starter code"
		if (_result.result == 1)
		{
			// Starter codes go straight to the hatch and skip the counter and the retail analytics
			// below.
			MinigameManager.GoToEggHatch(_result.rewards, _result.becameVIP);
			return;
		}
		else
		{
			Dictionary<string, string> payload = new Dictionary<string, string>()
			{
				{ "RetailCodeRedeemed", "Successful" }
			};
			GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.Code_Scanned, payload);

			// Incremented before ProcessCodeCountAnalytics so the bucket includes this redemption,
			// then pushed so the count persists.
			PlayerDataManager.HatchPlayerData.playerPrefs.codesScanned++;
			PlayerDataManager.PushPlayerData("PlayerPrefs");
			ProcessCodeCountAnalytics();

			//Check if the player has done a scan before for swrve inital scan events
			if(!PlayerDataManager.HatchPlayerData.playerPrefs.hasCodeAtStart)
            {
				payload = new Dictionary<string, string>()
				{
					{"TimeSinceStart", PlayerDataManager.HatchPlayerData.playerPrefs.secondsPlayed.ToString() }
				};
				GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.Code_First_Scan_FTUE_No, payload);
            }

			// Rewards are queued and added to the account only when the popup's callback fires.
			UIMaster.PopupManager.PopupOrQueue(new Popup.PopupInfo(_data =>
				{
					RewardManager.QueueReward(_result.rewards, true);
					_result.rewards.AddItemsToAccount();
				})
			{
				popupId = Popup.PopupIDs.EggReceieved,
				titleLabelsID = LocIDs.Popup_SpecialCode_Title,
				messageLabelsID = LocIDs.Popup_SpecialCode_Body
			});
		}
	}

	/// <summary>
	/// The goal and achievement progress before the result is checked, so an unhandled result still
	/// counts. The analytics event and the blocker hide run for every result.
	/// </summary>
	void FriendRedeemed(RedeemFriendResult _result)
	{
		GoalSystem.ProgressGoals(Goal.GoalTypes.AddFriend);
		GameMaster.AchievementManager.ProgressAchievement(AchievementTypes.HatchiPals);

		if (_result.result == 1)
		{ // successful one way "friend" request
			// One-way requests progress the add-friend goal a second time on top of the call
			// above.
			GoalSystem.ProgressGoals(Goal.GoalTypes.AddFriend);

			UIMaster.PopupManager.PopupOrQueue(new Popup.PopupInfo(_data =>
			{
				GoToFriendScreen();
			})
			{
				messageLabelsID = LocIDs.CodeScanning_CodeRedeemFriendSuccessOneWay,
				messageSubstrings = new string[] { _result.friendName }
			});
		}
		else if (_result.result == 2)
		{ // successful two-way friend link
			UIMaster.PopupManager.PopupOrQueue(new Popup.PopupInfo(_data =>
			{
				GoToFriendScreen();
			})
			{
				messageLabelsID = LocIDs.CodeScanning_CodeRedeemFriendSuccessTwoWay,
				messageSubstrings = new string[] { _result.friendName }
			});
		}
		else
		{
			Debug.LogError("Unhandled result '" + _result.result + "', ignoring!");
		}

		Dictionary<string, string> payload = new Dictionary<string, string>()
			{
				{ "FriendCodeRedeemed", "Successful" }
			};
		GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.Code_Scanned, payload);

		UIMaster.SpinningBlocker.Hide();
	}

	/// <summary>
	/// Handles failures for both code variants. The analytics key names the variant, and the error
	/// popup shows the last code the PlayFab manager tried.
	/// </summary>
	void CodeFailed(HatchiPlayFabError _error)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>()
		{
			{ isFriendCode ? "FriendCodeFailed" : "EggCodeFailed", "Failed" }
		};
		GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.Code_Scanned, payload);
		AudioController.Play("UI_ProcessFailed");

		string[] subStrings = new string[] { GameMaster.PlayFabManager.lastCodeScanned };

		UIMaster.SpinningBlocker.Hide();

		HatchiErrorUtils.DisplayError(_error.ErrorCode, ResetUI, subStrings, Popup.PopupIDs.NetworkError, false);
	}

	void GoToFriendScreen()
	{
		PanelManager.Instance.SwitchToScreen(PanelID.CodeScanning, PanelID.Profile);
	}

	#endregion

	#region External Button Hooks

	public void ReturnToPreviousScreen()
	{
		// Friend codes return to the profile screen and egg codes to the store.
		PanelManager.Instance.SwitchToScreen(PanelID.CodeScanning, isFriendCode ? PanelID.Profile : PanelID.Store);
	}

	/// <summary>
	/// Fills the next slot if any remain. With codeLength 8, the eighth character brings charIdx to
	/// 8 and enables confirm; later presses change nothing.
	/// </summary>
	public void AddCharacter(string _character)
	{
		if (charIdx < codeLength)
		{
			displayedChars[charIdx++].text = _character;
		}

		enterManuallyConfirmButton.interactable = charIdx == codeLength;
	}

	/// <summary>
	/// Removing any character leaves at least one slot empty, so confirm is always disabled
	/// afterward.
	/// </summary>
	public void RemoveCharacter()
	{
		if (charIdx > 0)
		{
			displayedChars[--charIdx].text = string.Empty;
		}

		enterManuallyConfirmButton.interactable = false;
	}

	public void OnScanButtonPressed()
	{
		codeOptionsAnim.Play("Off");
		// The camera hierarchy is switched on inside the coroutine, behind the loading screen.
		StartCoroutine(ShowLoadingScreenThenCamera());
		GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.Code_Screen_Visit, null);
	}

	public void OnEnterManuallyButtonPressed()
	{
		codeOptionsAnim.Play("Off");
		SetScanHierarchy(false);
	}

	#endregion

	#region Hierarchying

	/// <summary>
	/// Each yield waits one frame: the first lets the loading screen appear before the camera
	/// hierarchy activates, and the second lets the full progress bar render before hiding it.
	/// </summary>
	IEnumerator ShowLoadingScreenThenCamera()
	{
		UIMaster.LoadingScreen.Show(0f);
		yield return null; // Give the max time for the loading bar to spawn in and coroutine to continue
		SetScanHierarchy(true);
		UIMaster.LoadingScreen.SetProgress(1f);
		yield return null;
		UIMaster.LoadingScreen.Hide();

		howToAnimLarge.SetActive(!playedLargeAnimOnce);
		playedLargeAnimOnce = true;
	}

	/// <summary>
	/// Entering manual mode clears every used slot and resets the cursor, so stale characters never
	/// carry over.
	/// </summary>
	void SetScanHierarchy(bool _cameraScanning)
	{
		SetCameraEnterManuallyHierachies(_cameraScanning, !_cameraScanning);

		if (!_cameraScanning)
		{
			for (int i = 0; i < codeLength; i++)
			{
				displayedChars[i].text = string.Empty;
			}

			charIdx = 0;
			enterManuallyConfirmButton.interactable = false;
		}
	}

	#endregion

	#region FTUE Logic

	/// <summary>
	/// Persists hasCodeAtStart, which suppresses the first-scan analytics event in
	/// ValidateCodeSuccess, and reveals the normal code options.
	/// </summary>
	public void FTUE_HasAPlushToy()
	{
		//NOTE: This hierarchy should never appear again
		codeOptionsFTUEAnim.Play("Off");
		codeOptionsAnim.gameObject.SetActive(true);

		PlayerDataManager.HatchPlayerData.playerPrefs.hasCodeAtStart = true;
		PlayerDataManager.PushPlayerData("PlayerPrefs");

		GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.Code_FTUE_Scan_Toy, null);
	}

	public void OnFTUEBackToCodeOptionsPressed()
	{
		// The back button only makes sense while the free egg is unclaimed. Otherwise the close
		// button is restored so the screen can be left.
		if (!PlayerDataManager.HatchPlayerData.miscData.openedFTUEEgg)
		{
			codeOptionsAnim.Play("Off");
			codeOptionsFTUEAnim.gameObject.SetActive(true);
			codeOptionsFTUEAnim.Play("On");
		}
		else
		{
			Debug.LogError("Free tutorial egg already claimed, the back button should not have been enabled here. Enabling 'Close' button instead");
			ftueBackToCodeOptionsButton.SetActive(false);
			closeButton.gameObject.SetActive(true);
			closeButton.interactable = true;
		}
	}

	/// <summary>
	/// The choice buttons are locked so the free egg can't be requested twice while the dialog and
	/// server call are pending.
	/// </summary>
	public void FTUE_HasNoPlushToy()
	{
		for (int i = 0; i < codeOptionsFTUEButtons.Length; i++)
		{
			codeOptionsFTUEButtons[i].interactable = false;
		}

		codeOptionsFTUEAnim.Play("OffDialogOnly");
		SetCameraEnterManuallyHierachies(false, false);

		GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.Code_FTUE_Scan_Free, null);

		UI_PopupDialog.PopupInfo popupInfo = new UI_PopupDialog.PopupInfo()
		{
			messageBodyText = LocManager.instance.Get(LocIDs.Tutorial_FreeEgg),
			dismissType = UI_PopupDialog.DismissTypes.ShowTapToContinueAndHandleTap,
			dismissCallback = OnFreeEggDialogDismissed
		};

		UIMaster.PopupDialog.Show(UI_PopupDialog.PopupTypes.Center, UI_PopupDialog.PopupSizes.Large, popupInfo);
	}

	/// <summary>
	/// The hatch request starts only after the dialog is tapped away; the blocker stays up until a
	/// callback runs.
	/// </summary>
	public void OnFreeEggDialogDismissed()
	{
		UIMaster.SpinningBlocker.Show();
		GameMaster.PlayFabManager.AttemptNoCodeHatch(NoCodeHatchSuccess, NoCodeHatchFailed);
	}

	private void NoCodeHatchSuccess(AttemptHatchResult _result)
	{
		// A reply that arrives but reports no success goes down the failure path with a null
		// error.
		if (_result.success)
		{
			// Setting this flag makes later Init calls show the normal code options.
			PlayerDataManager.HatchPlayerData.miscData.openedFTUEEgg = true;
			MinigameManager.GoToEggHatch(_result.rewards, false);
		}
		else
		{
			NoCodeHatchFailed(null);
		}
	}

	/// <summary>
	/// Restores the choice panel and its buttons so the player can try again.
	/// </summary>
	private void NoCodeHatchFailed(HatchiPlayFabError _error)
	{
		UIMaster.SpinningBlocker.Hide();

		for (int i = 0; i < codeOptionsFTUEButtons.Length; i++)
		{
			codeOptionsFTUEButtons[i].interactable = true;
		}

		codeOptionsFTUEAnim.Play("On");
		HatchiErrorUtils.DisplayGenericCategorizedError(_error);
	}

	#endregion
}
