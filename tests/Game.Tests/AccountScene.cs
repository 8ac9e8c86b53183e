using UnityEngine;

/// <summary>
/// What the account tests need beyond the Base scene: the popups' confirm buttons, and finding and
/// tapping the popup showing. The settings screen and the field helpers are SettingsScene's.
/// </summary>
public static class AccountScene
{
    /// <summary>Launches with the popups' buttons in place (the Base scene gives them none).</summary>
    public static void Launch()
    {
        Boot.Launch();
        AddPopupButtons();
    }

    /// <summary>A confirm button on every popup, as the prefabs hold them.</summary>
    public static void AddPopupButtons()
    {
        foreach (Popup popup in PanelManager.Instance.popupManager.GetComponentsInChildren<Popup>(true))
            SettingsScene.Get<Popup.PopupButtonData>(popup, "confirmButton").button = SettingsScene.Button("Confirm", popup.transform);
    }

    /// <summary>The popup with this id, or null if it is not showing.</summary>
    public static Popup Showing(Popup.PopupIDs _id)
    {
        Popup popup = SettingsScene.ShownPopup();
        return popup != null && popup.popupId == _id ? popup : null;
    }

    /// <summary>Taps the showing popup's confirm button.</summary>
    public static void Tap(Popup.PopupIDs _id)
    {
        Popup popup = Showing(_id);
        Xunit.Assert.True(popup != null, "popup " + _id + " is not showing");
        SettingsScene.Get<Popup.PopupButtonData>(popup, "confirmButton").button.onClick.Invoke();
    }
}
