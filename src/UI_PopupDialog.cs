using System;
using UnityEngine;

/// <summary>
/// A message box over the game (the PopupDialog screen) with plain text rather than a loc id. With
/// ShowTapToContinueAndHandleTap it shows a "tap to continue" hint and the next tap anywhere
/// closes it and runs the dismiss callback.
/// </summary>
public class UI_PopupDialog : MonoBehaviour
{
    public enum DismissTypes
    {
        ShowTapToContinueAndHandleTap
    }

    /// <summary>Where the box sits on screen.</summary>
    public enum PopupTypes
    {
        Center
    }

    public enum PopupSizes
    {
        Large
    }

    public class PopupInfo
    {
        public string messageBodyText;
        public DismissTypes dismissType;
        public Action dismissCallback;
    }

    [SerializeField] private UILocLabelBase messageLabel = null;
    [SerializeField] private GameObject tapToContinueHierarchy = null;

    private PopupInfo currentInfo;
    private bool tapArmed;

    /// <summary>
    /// Called from UIMaster.Awake: starts with nothing shown.
    /// </summary>
    public void Init()
    {
        currentInfo = null;
        if (tapToContinueHierarchy != null)
        {
            tapToContinueHierarchy.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the message. The layout (_type, _size) only changes how the box looks.
    /// </summary>
    public void Show(PopupTypes _type, PopupSizes _size, PopupInfo _info)
    {
        currentInfo = _info;
        // A tap that is still down when the dialog opens does not dismiss it.
        tapArmed = false;
        if (messageLabel != null)
        {
            messageLabel.SetTextDirectly(_info.messageBodyText);
        }
        if (tapToContinueHierarchy != null)
        {
            tapToContinueHierarchy.SetActive(_info.dismissType == DismissTypes.ShowTapToContinueAndHandleTap);
        }
        PanelManager.Instance.EnableScreen(PanelID.PopupDialog);
    }

    private void Update()
    {
        if (currentInfo == null || currentInfo.dismissType != DismissTypes.ShowTapToContinueAndHandleTap)
        {
            return;
        }
        if (!tapArmed)
        {
            tapArmed = true;
            return;
        }
        if (MeldaRia.Input.JustTouchedDown())
        {
            Dismiss();
        }
    }

    private void Dismiss()
    {
        Action callback = currentInfo.dismissCallback;
        currentInfo = null;
        PanelManager.Instance.DisableScreen(PanelID.PopupDialog);
        callback?.Invoke();
    }
}
