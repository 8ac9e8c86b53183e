using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The goals screen: a card for each active chapter and, for the chapter selected, a card for each
/// of its goals. Selecting a chapter marks it as viewed.
/// </summary>
public class UI_Goals : MonoBehaviour
{
	[Header("Hierarchy - Chapters")]
	[SerializeField] private UI_GoalChapter chapterPrefab = null;
	[SerializeField] private Transform chaptersRoot = null;

	[Header("Hierarchy - Goals")]
	[SerializeField] private UI_Goal goalPrefab = null;
	[SerializeField] private Transform goalsRoot = null;
	[SerializeField] private UILocLabelBase chapterTitleLabel = null;
	[SerializeField] private UILocLabelBase chapterIntroLabel = null;

	private ObjectPool<UI_GoalChapter> chapterPool = new ObjectPool<UI_GoalChapter>();
	private ObjectPool<UI_Goal> goalPool = new ObjectPool<UI_Goal>();

	private GoalChapter selectedChapter = null;

	// ------------------------------------

	private void Awake()
	{
		chapterPool.SetAttachAndPoolTransform(chaptersRoot);
		goalPool.SetAttachAndPoolTransform(goalsRoot);
	}

	private void OnEnable()
	{
		Refresh();
	}

	/// <summary>
	/// Rebuilds the chapter cards and shows the chapter selected before, or the first one if that
	/// chapter is no longer active.
	/// </summary>
	private void Refresh()
	{
		chapterPool.RecycleAllActive();

		List<GoalChapter> chapters = GoalSystem.ActiveGoalChapters;
		UI_GoalChapter toSelect = null;
		for (int i = 0; i < chapters.Count; i++)
		{
			UI_GoalChapter card = chapterPool.RetrieveOrCreate(chapterPrefab);
			card.Init(chapters[i], this);

			if (toSelect == null || chapters[i] == selectedChapter)
			{
				toSelect = card;
			}
		}

		if (toSelect != null)
		{
			ChapterSelected(toSelect);
		}
		else
		{
			selectedChapter = null;
			goalPool.RecycleAllActive();
		}
	}

	public void ChapterSelected(UI_GoalChapter _chapter)
	{
		selectedChapter = _chapter.goalChapter;
		selectedChapter.beenViewedByPlayer = true;

		// The selected card is the one that can't be pressed.
		for (int i = 0; i < chapterPool.activeItems.Count; i++)
		{
			chapterPool.activeItems[i].SetInteractable(chapterPool.activeItems[i] != _chapter);
		}

		selectedChapter.PopulateLocLabels(chapterTitleLabel, chapterIntroLabel);

		goalPool.RecycleAllActive();
		for (int i = 0; i < selectedChapter.goals.Count; i++)
		{
			UI_Goal card = goalPool.RetrieveOrCreate(goalPrefab);
			card.Init(selectedChapter.goals[i], this);
		}
	}

	/// <summary>
	/// A goal was completed with gems: the cards show its new state.
	/// </summary>
	public void GoalJustSkipped()
	{
		Refresh();
	}
}
