/*
 * Shows and hides a full-screen blocker with an optional message, pausing pinch zoom while it is
 * up. Calls are not counted, so one Hide undoes any number of Shows.
 */
using UnityEngine;
using TMPro;

public class UI_SpinningBlocker : MonoBehaviour
{
    [SerializeField]
    UILocLabelBase messageLabel;

    public void Show(LocIDs _messageLocId = LocIDs.None)
    {
        // With None the message label is hidden.
        if (_messageLocId != LocIDs.None)
        {
			messageLabel.SetNewLocID(_messageLocId, true);
            messageLabel.gameObject.SetActive(true);
        }
        else
        {
            messageLabel.gameObject.SetActive(false);
        }

        PanelManager.Instance.EnableScreenInstant(PanelID.SpinningBlocker);
		if(GameMaster.PinchZoom)
		{
			GameMaster.PinchZoom.SetEnabled(false);
		}
	}

    public void Hide()
    {
        PanelManager.Instance.DisableScreenInstant(PanelID.SpinningBlocker);
		if(GameMaster.PinchZoom)
		{
			GameMaster.PinchZoom.SetEnabled(true);
		}
	}
}
