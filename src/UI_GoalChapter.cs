/*
 * Displays one goal chapter card. Init shows its icon, title and chapter-of-total label, switches
 * the before and after completion objects, fills the goal icon slots and marks unviewed chapters
 * as new. Selecting the card hands it to the parent UI_Goals.
 */
using System;
using UnityEngine;

public class UI_GoalChapter : MonoBehaviour
{
	[Serializable]
	public class GoalIcon
	{
		public GameObject container;
		public UnityEngine.UI.Image iconImage;
	}

	[Header("Hierarchy")]
	[SerializeField] private Animator anim = null;
	[SerializeField] private UnityEngine.UI.Image chapterIcon = null;
	[SerializeField] private UILocLabelBase titleLabel = null;
	[SerializeField] private UILocLabelBase chapterLabel = null;
	[SerializeField] private GameObject showWhenNew = null;
	[SerializeField] private SuperButton mainButton = null;

	[Header("Goals")]
	[SerializeField] private GoalIcon[] goalIcons = null;
	[SerializeField] private Sprite goalCompletedSprite = null;

	[Header("Progress")]
	[SerializeField] private GameObject[] showBeforeComplete = null;
	[SerializeField] private GameObject[] showWhenComplete = null;

	private UI_Goals parentUIGoals = null;
	internal GoalChapter goalChapter = null;

	/// <summary>
	/// Hashed once, so each Play call reuses the id.
	/// </summary>
	private readonly int animHashNew = Animator.StringToHash("NewOn");

	// ------------------------------------

	public void Init(GoalChapter _chapter, UI_Goals _parentUIGoals)
	{
		goalChapter = _chapter;
		parentUIGoals = _parentUIGoals;

		chapterIcon.sprite = goalChapter.IconSprite;
		titleLabel.SetTextDirectly(goalChapter.title);
		// Substitutes the chapter number and the story's chapter count, such as 2 and 5.
		chapterLabel.SetSubstituteStrings(new string[] { goalChapter.chapter.ToString(), GoalSystem.GetNumChaptersInStory(goalChapter.storyId).ToString() });

		bool chapterComplete = goalChapter.IsCompleted();
		for (int i = 0; i < showBeforeComplete.Length; i++)
		{
			showBeforeComplete[i].SetActive(!chapterComplete);
		}

		for (int i = 0; i < showWhenComplete.Length; i++)
		{
			showWhenComplete[i].SetActive(chapterComplete);
		}

		// Slots beyond the chapter's goal count are hidden, and goals beyond the slot count get no
		// icon. Completed goals show the shared completed sprite.
		for (int i = 0; i < goalIcons.Length; i++)
		{
			if (i < goalChapter.goals.Count)
			{
				Goal goal = goalChapter.goals[i];
				goalIcons[i].iconImage.sprite = goal.IsCompleted ? goalCompletedSprite : goal.IconSprite;
				goalIcons[i].container.SetActive(true);
			}
			else
			{
				goalIcons[i].container.SetActive(false);
			}
		}

		if (goalChapter.beenViewedByPlayer == false)
		{
			showWhenNew.SetActive(true);
			// The new animation plays only when the animator's object is active in the hierarchy;
			// the new marker is shown either way.
			if (anim.gameObject.activeInHierarchy)
			{
				anim.Play(animHashNew);
			}
		}
		else
		{
			showWhenNew.SetActive(false);
		}
	}

	public void SetInteractable(bool _interactable)
	{
		mainButton.interactable = _interactable;
	}

	// Button pressed
	public void OnGoalChapterSelected()
	{
		parentUIGoals.ChapterSelected(this);
	}
}
