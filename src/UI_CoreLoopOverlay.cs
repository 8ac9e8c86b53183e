/*
 * Fills and opens the core loop overlay for a widget id, and later closes it. Show fetches the
 * widget and fills either the three loop panels or three or four story panels from the widget's
 * panels list. It then switches which hierarchy is visible, keeps the dismiss callback and enables
 * the screen. Hide disables the screen, completes the matching FTUE step and invokes that
 * callback.
 */
using System;
using UnityEngine;

public class UI_CoreLoopOverlay : MonoBehaviour
{
	[SerializeField] private GameObject loopHierarchy = null;
	[SerializeField] private UI_CoreLoopPanel[] loopPanels = null;
	[SerializeField] private GameObject storyHierarchy = null;
	[SerializeField] private UI_CoreLoopPanel[] storyPanels = null;

	private Action dismissCallback = null;

	// ----------------------------------------------

	public void Show(string _id, Action _dismissCallback = null)
	{
		CoreLoopDatabase.Widget widget = DataLoader.CoreLoop.GetWidget(_id);

		switch (widget.popupType)
		{
			case CoreLoopDatabase.PopupTypes.ThreePanelLoop:
			{
				for (int i = 0; i < 3; i++)
				{
					loopPanels[i].Populate(widget.panels[i]);
				}
				break;
			}
			case CoreLoopDatabase.PopupTypes.ThreePanelStory:
			{
				for (int i = 0; i < 3; i++)
				{
					storyPanels[i].Populate(widget.panels[i]);
				}
				break;
			}
			case CoreLoopDatabase.PopupTypes.FourPanelStory:
			{
				for (int i = 0; i < 4; i++)
				{
					storyPanels[i].Populate(widget.panels[i]);
				}
				break;
			}
			default:
			{
				// Any other type throws before visibility changes or the callback is stored, so an
				// earlier callback stays in place.
				throw new UnityException("Unhandled Popup Type " + widget.popupType);
			}
		}

		loopHierarchy.SetActive(widget.popupType == CoreLoopDatabase.PopupTypes.ThreePanelLoop);
		storyHierarchy.SetActive(widget.popupType == CoreLoopDatabase.PopupTypes.ThreePanelStory || widget.popupType == CoreLoopDatabase.PopupTypes.FourPanelStory);
		// The fourth story panel is toggled for every type, so storyPanels needs at least four
		// entries even for loop popups.
		storyPanels[3].gameObject.SetActive(widget.popupType == CoreLoopDatabase.PopupTypes.FourPanelStory);

		dismissCallback = _dismissCallback;

		PanelManager.Instance.EnableScreen(PanelID.CoreLoopOverlay);
	}

	public void Hide()
	{
		// Nothing runs while the overlay is inactive in the hierarchy, and that includes the
		// callback.
		if (gameObject.activeInHierarchy)
		{
			PanelManager.Instance.DisableScreen(PanelID.CoreLoopOverlay);
			GameMaster.FTUEManager.CompleteScreenIfMatching(FTUE_Consts.ScreenLabels.WaitForCoreLoopDismiss);

			Action callback = dismissCallback;
			// Cleared before invoking so a later Hide or Show cannot fire a stale callback.
			dismissCallback = null;
			callback?.Invoke();
		}
	}
}
