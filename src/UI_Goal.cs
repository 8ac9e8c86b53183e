/*
 * Displays one goal in the goals list and handles its two buttons. Init fills the title,
 * description, icon and progress from the Goal and disables the main button once the goal is
 * completed. It then calls RefreshCompleted to switch the completed and uncompleted objects and
 * the skip button. The main button completes the matching FTUE step and sends the player to the
 * goal's part of the game. The skip button opens a gem purchase popup, and accepting it completes
 * the goal and notifies the parent UI_Goals.
 */
using System;
using UnityEngine;

public class UI_Goal : MonoBehaviour
{
	[Header("Hierarchy - Main")]
	[SerializeField] private UILocLabelBase goalTitleLabel = null;
	[SerializeField] private UILocLabelBase goalDescriptionLabel = null;
	[SerializeField] private UnityEngine.UI.Image iconImage = null;
	[SerializeField] private SuperButton mainButton = null;

	[Header("Hierarchy - Progress")]
	[SerializeField] private GameObject[] enableWhenNotCompleted = null;
	[SerializeField] private GameObject[] enableWhenCompleted = null;
	[SerializeField] private UILocLabelBase goalProgressLabel = null;
	[SerializeField] private UnityEngine.UI.Slider goalProgressSlider = null;

	[Header("Skip")]
	[SerializeField] private GameObject skipButtonHierarchy = null;
	[SerializeField] private UILocLabelBase skipAmountLabel = null;

	internal Goal goal = null;
	private UI_Goals parentUIGoals = null;

	// ------------------------------------

	public void Init(Goal _goal, UI_Goals _parentUIGoals)
	{
		goal = _goal;
		parentUIGoals = _parentUIGoals;

		iconImage.sprite = goal.IconSprite;
		// The title and description labels are optional; their substitution strings are set before
		// the text is assigned.
		if (goalTitleLabel != null)
		{
			goalTitleLabel.substituteStrings = goal.locSubStrings;
            goalTitleLabel.SetTextDirectly(goal.title);
		}

		if (goalDescriptionLabel != null)
		{
			goalDescriptionLabel.substituteStrings = goal.locSubStrings;
            goalDescriptionLabel.SetTextDirectly(goal.description);
        }

        // For 3 of 10, the label reads 3/10 and the slider sits at 0.3.
        goalProgressLabel.SetTextDirectly(goal.CurrentAmount + "/" + goal.targetAmount);
		goalProgressSlider.value = (float)goal.CurrentAmount / (float)goal.targetAmount;
		mainButton.interactable = !goal.IsCompleted;

		RefreshCompleted();
	}

	private void OnEnable()
	{
		// Every enable pushes pending PlayFab events.
		GameMaster.PlayFabManager.PushAllEvents();
	}

	public void RefreshCompleted()
	{
		bool isComplete = goal.IsCompleted;

		for (int i = 0; i < enableWhenNotCompleted.Length; i++)
		{
			enableWhenNotCompleted[i].SetActive(!isComplete);
		}

		for (int i = 0; i < enableWhenCompleted.Length; i++)
		{
			enableWhenCompleted[i].SetActive(isComplete);
		}

		// The skip button shows only for an uncompleted goal with a positive gem cost and both
		// skip objects assigned; otherwise it is hidden when present.
		if (isComplete == false && skipButtonHierarchy != null && skipAmountLabel != null && goal.skipGems > 0)
		{
			skipAmountLabel.SetTextDirectly(goal.skipGems.ToString());
			skipButtonHierarchy.SetActive(true);
		}
		else if (skipButtonHierarchy != null)
		{
			skipButtonHierarchy.SetActive(false);
		}
	}

	public void SetInteractable(bool _interactable)
	{
		mainButton.interactable = _interactable;
	}

	// Button pressed
	public void OnMainButtonPressed()
	{
		GameMaster.FTUEManager.CompleteScreenIfMatching(FTUE_Consts.ScreenLabels.WaitForGoalSelection);

		goal.NavigateToRelevantPartOfGame();
	}

	public void OnSkipButtonPressed()
	{
		// Accepting the confirmation ignores the returned data and calls SkipWithGemsAccepted.
		UIMaster.PopupManager.PopupOrQueue(
			new Popup.PopupInfoCoinsGems(Popup.PopupIDs.PurchaseConfirmation, -1, goal.skipGems, null, (PopupReturnData _data) => SkipWithGemsAccepted())
			{
				titleLabelsID = LocIDs.GoalSkip_Title,
				messageLabelsID = LocIDs.GoalSkip_MessageBody,
				imageSprite = DataLoader.GlobalResources.goalPopupSprite
			});
	}

	public void SkipWithGemsAccepted()
	{
		// Progress is added only when the gem subtraction succeeds. Adding target minus current
		// brings the goal exactly to its target; for example 3 of 10 adds 7. The gems go to the
		// server as a currency event.
		if (CurrencyManager.TrySubtractItem(Currency.Gems, CurrencyManager.CurrencyModifyReasons.None, goal.skipGems))
		{
			goal.AddProgressIfRelevant(goal.goalType, goal.targetAmount - goal.CurrentAmount);
			parentUIGoals.GoalJustSkipped();
		}
		else
		{
			// The store's not-enough-gems popup is shown instead.
			UI_Store.NotEnoughGemPopup();
		}
	}
}
