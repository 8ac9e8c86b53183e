using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one popup at a time. The popups are the Popup components under this object, each known
/// by its popupId; PopupOrQueue shows the one whose popupId matches the info's, or queues the info
/// while another is showing. While a popup shows, the Popups screen is on.
/// When a popup closes, the next queued one shows on the next frame, after the closed popup's
/// callbacks have run (the same popup may be needed again for it).
/// </summary>
public class PopupManager : MonoBehaviour
{
    private readonly List<Popup.PopupInfo> queue = new List<Popup.PopupInfo>();

    private Popup currentPopup;
    private Popup.PopupInfo currentInfo;

    public void PopupOrQueue(Popup.PopupInfo _info)
    {
        if (currentPopup != null)
        {
            queue.Add(_info);
            return;
        }
        Show(_info);
    }

    /// <summary>
    /// The showing popup was confirmed; it closes. The popup runs its confirm callbacks itself.
    /// </summary>
    public void PopupConfirmed()
    {
        Close();
    }

    /// <summary>
    /// The showing popup was cancelled: it closes and the info's cancel callbacks run (the cancel
    /// action, then the cancel event).
    /// </summary>
    public void PopupCancelled()
    {
        Popup.PopupInfo info = currentInfo;
        Close();

        if (info is Popup.PopupInfoYesNo yesNo)
        {
            yesNo.cancelAction?.Invoke(new PopupReturnData());
            yesNo.cancelEvent?.Invoke();
        }
        else if (info is Popup.PopupInfoInputString inputString)
        {
            inputString.cancelAction?.Invoke(new PopupReturnData());
            inputString.cancelEvent?.Invoke();
        }
        else if (info is Popup.PopupInfoCoinsGems coinsGems)
        {
            coinsGems.cancelEvent?.Invoke();
        }
    }

    /// <summary>
    /// Closes the showing popup, without callbacks, if it is the one with this id.
    /// </summary>
    public void ForceClosePanel(Popup.PopupIDs _id)
    {
        if (currentPopup != null && currentPopup.popupId == _id)
        {
            Close();
        }
    }

    private void Update()
    {
        if (currentPopup == null && queue.Count > 0)
        {
            Popup.PopupInfo next = queue[0];
            queue.RemoveAt(0);
            Show(next);
        }
    }

    private void Show(Popup.PopupInfo _info)
    {
        Popup popup = FindPopup(_info.popupId);
        if (popup == null)
        {
            Debug.LogError("PopupManager: there is no popup with id " + _info.popupId);
            return;
        }

        currentPopup = popup;
        currentInfo = _info;
        if (PanelManager.Instance != null && !PanelManager.Instance.IsScreenEnabled(PanelID.Popups))
        {
            PanelManager.Instance.EnableScreenInstant(PanelID.Popups);
        }
        popup.gameObject.SetActive(true);
        popup.Show(_info);
    }

    private void Close()
    {
        if (currentPopup == null)
        {
            return;
        }
        currentPopup.gameObject.SetActive(false);
        currentPopup = null;
        currentInfo = null;

        // The Popups screen stays on while more popups wait.
        if (queue.Count == 0 && PanelManager.Instance != null)
        {
            PanelManager.Instance.DisableScreenInstant(PanelID.Popups);
        }
    }

    private Popup FindPopup(Popup.PopupIDs _id)
    {
        Popup[] popups = GetComponentsInChildren<Popup>(true);
        for (int i = 0; i < popups.Length; i++)
        {
            if (popups[i].popupId == _id)
            {
                return popups[i];
            }
        }
        return null;
    }
}
