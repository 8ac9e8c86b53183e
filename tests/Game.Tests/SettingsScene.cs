using static BaseScene;

/// <summary>What the settings tests add to the Base scene: a translated label.</summary>
public static class SettingsScene
{
    /// <summary>A label under the canvas (so LocManager refreshes it), showing a row of the string table.</summary>
    public static UILocLabelBase TranslatedLabel(LocIDs _row)
    {
        UILocLabelBase label = Label(_row.ToString(), UIMaster.instance.transform);
        label.csvLineNo = (int)_row;
        label.isTranslated = true;
        return label;
    }
}
