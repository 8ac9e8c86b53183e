using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows goal chapter popups one at a time, in the order they were queued. The object is active
/// only while a popup is playing.
/// </summary>
public class UI_GoalPopups : MonoBehaviour
{
	[Header("Hierarchy")]
	[SerializeField] private Animator anim = null;

	[Header("Chapter Update Popup")]
	[SerializeField] private GameObject chapterUpdateHierarchy = null;
	[SerializeField] private UILocLabelBase chapterUpdateTitleLabel = null;

	[Header("New Chapter Popup")]
	[SerializeField] private GameObject newChapterHierarchy = null;
	[SerializeField] private UILocLabelBase newChapterTitleLabel = null;
	[SerializeField] private UILocLabelBase newChapterDescriptionLabel = null;

	public enum GoalPopupType
	{
		NONE = -1,
		ChapterUpdated,
		NewChapter
	}

	public class PopupInfo
	{
		public GoalChapter goalChapter;
		public GoalPopupType popupType;
	}

	/// <summary>
	/// The hashes must match the state names in the Animator.
	/// </summary>
	private readonly int animHashChapterUpdated = Animator.StringToHash("ChapterUpdated");
	private readonly int animHashNewChapter = Animator.StringToHash("NewChapter");

	private Queue<PopupInfo> popupQueue = new Queue<PopupInfo>();
	
	public void QueueGoalComplete(GoalChapter _goalChapter)
	{
		QueueGoalChapterInternal(_goalChapter, GoalPopupType.ChapterUpdated);
	}

	public void QueueNewGoalChapter(GoalChapter _goalChapter)
	{
		QueueGoalChapterInternal(_goalChapter, GoalPopupType.NewChapter);
	}

	private void QueueGoalChapterInternal(GoalChapter _goalChapter, GoalPopupType _popupType)
	{
		// Requests made while no scene is loaded are dropped, not queued.
		if (SceneHandlingManager.CurrentScene == SceneHandlingManager.Scenes.None)
		{
			return;
		}

		popupQueue.Enqueue(new PopupInfo { goalChapter = _goalChapter, popupType = _popupType });

		// Just try to show it right away.
		if (!gameObject.activeSelf)
			CheckShowNext();
	}

	/// <summary>
	/// This does nothing while a popup is already showing, because the active object marks the busy
	/// state. The next popup is started from OnGoalPopupAnimComplete.
	/// </summary>
	private void CheckShowNext()
	{
		if (popupQueue.Count == 0 || gameObject.activeSelf)
			return;

		// Hide both popup types and we'll show the specific one.
		PopupInfo goalInfo = popupQueue.Dequeue();
		// Only one of the two hierarchies is active at a time. It is chosen by the popup type.
		chapterUpdateHierarchy.SetActive(goalInfo.popupType == GoalPopupType.ChapterUpdated);
		newChapterHierarchy.SetActive(goalInfo.popupType == GoalPopupType.NewChapter);

		switch (goalInfo.popupType)
		{
			case GoalPopupType.ChapterUpdated:
				goalInfo.goalChapter.PopulateLocLabels(chapterUpdateTitleLabel, null);
				gameObject.SetActive(true);
				anim.Play(animHashChapterUpdated);
				AudioController.Play("UI_LevelUp_Player");
				break;
			case GoalPopupType.NewChapter:
				goalInfo.goalChapter.PopulateLocLabels(newChapterTitleLabel, newChapterDescriptionLabel);
				gameObject.SetActive(true);
				anim.Play(animHashNewChapter);
				AudioController.Play("UI_LevelUp_Player");
				break;
			default:
				// NONE and any unknown value land here. Only the two named types can be shown.
				throw new UnityException("Unhandled Goal Popup type " + goalInfo.popupType);
		}
	}

	// Called by the show animations.
	public void OnGoalPopupAnimComplete()
	{
		// The animation event is the only thing that moves the queue forward. If a show clip has
		// no event, the object stays active and the queue stalls. The object goes off first, as
		// CheckShowNext only shows a popup while none is up.
		gameObject.SetActive(false);
		CheckShowNext();
	}
}
