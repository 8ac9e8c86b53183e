using static BaseScene;
using static Scene;

/// <summary>
/// What the settings tests need beyond the Base scene and the settings screen (Scene.Settings):
/// the text popups and a translated label.
/// </summary>
public static class SettingsScene
{
    /// <summary>The privacy, terms and release notes popups beside the Base scene's popups.</summary>
    public static void TextPopups()
    {
        AddPopup<Popup>(Popup.PopupIDs.PrivacyPolicy);
        AddPopup<Popup>(Popup.PopupIDs.TermsOfService);
        AddPopup<Popup_FromTextFile>(Popup.PopupIDs.ReleaseNotes);
    }

    /// <summary>A label under the canvas (so LocManager refreshes it), showing a row of the string table.</summary>
    public static UILocLabelBase TranslatedLabel(LocIDs _row)
    {
        UILocLabelBase label = Label(_row.ToString(), UIMaster.instance.transform);
        label.csvLineNo = (int)_row;
        label.isTranslated = true;
        return label;
    }
}
