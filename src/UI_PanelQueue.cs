/*
 * Shows UI panels one at a time, in trigger order. Queued panels wait in a pending list until
 * TriggerPanel moves them to a trigger list. When a trigger or a close finds nothing on screen,
 * the head of the trigger list is shown. Its disable callback is routed to OnPanelClosed, which
 * runs the panel's close action and shows the next, so the list drains one panel per close.
 */
using UnityEngine;
using System.Collections.Generic;

public static class UI_PanelQueue
{
	private static List<PanelID> panelQueue = new List<PanelID>();
	private static List<PanelID> triggerQueue = new List<PanelID>();

	public class PanelEventListener
	{
		public System.Action onShownEvent;
		public System.Action onClosedEvent;
	}
	/// <summary>
	/// Holds per-panel actions, created on a panel's first trigger and never removed here. A close
	/// action passed on a later trigger of the same panel is ignored.
	/// </summary>
	private static Dictionary<PanelID, PanelEventListener> events = new Dictionary<PanelID, PanelEventListener>();

	private static Panel currentPanel = null;
	public static void HideActivePanel()
	{
		if(currentPanel)
		{
			currentPanel.DisablePanel();
			currentPanel = null;
		}
	}

	public static void QueuePanel(PanelID _panel, bool _triggerImmediate = false)
	{		
		panelQueue.Add(_panel);

		if(_triggerImmediate)
		{
			TriggerPanel(_panel);
		}
	}
	public static void QueuePanel(PanelID[] _panel, bool _triggerImmediate = false)
	{
		for (int i = 0; i < _panel.Length; i++)
		{
			QueuePanel(_panel[i], _triggerImmediate);
		}
	}

	public static bool IsPanelQueued(PanelID _panel)
	{
		for (int i = 0; i < triggerQueue.Count; i++)
		{
			if(triggerQueue[i] == _panel)
			{
				return true;
			}
		}

		for (int i = 0; i < panelQueue.Count; i++)
		{
			if(panelQueue[i] == _panel)
			{
				return true;
			}
		}

		return false;
	}

    /// <summary>
    /// Trigger a panel to be displayed.
    /// </summary>
	/// <returns>True if the panel was triggered</returns>
    public static bool TriggerPanel(PanelID _panel, System.Action _closedEvent = null)
    {
        if (!events.ContainsKey(_panel))
        {
            PanelEventListener listener = new PanelEventListener();
            listener.onClosedEvent = _closedEvent;
            events.Add(_panel, listener);
        }

	    // Moves every pending copy of the panel, stepping i back after each removal so the next
	    // entry is not skipped; pending [A,B,A] triggered for A leaves [B] and appends A,A to the
	    // trigger list.
	    for (int i = 0; i < panelQueue.Count; i++)
        {
            if (panelQueue[i] == _panel)
            {
                triggerQueue.Add(panelQueue[i]);
                panelQueue.RemoveAt(i);
                i--;
            }
        }

        // Returns false when a panel is already showing, even though this panel was moved to the
        // trigger list and will show later.
        if (!currentPanel)
        {
            return TryShowNextPanel();
        }
		
		return false;
    }
	public static bool TriggerPanel(PanelID[] _panel)
	{
        bool triggered = false;
		for (int i = 0; i < _panel.Length; i++)
		{
			triggered |= TriggerPanel(_panel[i]);
		}

        return triggered;
	}

    /// <summary>
    /// Shows the next panel in the trigger queue.
    /// </summary>
    /// <returns>True if a panel was triggered</returns>
    public static bool TryShowNextPanel()
    {
        HideActivePanel();
        if (triggerQueue.Count > 0)
        {
            PanelID nextPanel = triggerQueue[0];
            currentPanel = PanelManager.Instance.panels[(int)nextPanel];
            PanelManager.Instance.EnableScreen(nextPanel);
            // The indexer needs an entry, which TriggerPanel creates before any panel can reach
            // the trigger list.
            events[nextPanel].onShownEvent?.Invoke();

            currentPanel.disableCallback += OnPanelClosed;
            triggerQueue.RemoveAt(0);

            return true;
        }

        return false;
    }

	private static void OnPanelClosed()
	{
		if(currentPanel)
		{
			// Unsubscribing keeps handlers from piling up on a panel that is shown again.
			currentPanel.disableCallback -= OnPanelClosed;
            events[currentPanel.id].onClosedEvent?.Invoke();
        }
		currentPanel = null;

		TryShowNextPanel();
	}
}
