/*
 * Holds a localised URL instead of showing text: Refresh stores the resolved string through
 * SetTextContent, and OpenURL opens whatever was stored last.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Simple one that opens a URL in the default system browser.
/// </summary>
public class LocalisedURLOpener : UILocLabelBase
{
    public string fallbackUrlToOpen;
    private string urlToOpen;

    protected override void Init()
    {
        
    }

    public void OpenURL()
    {
        Application.OpenURL(urlToOpen);
    }

    /// <summary>
    /// Used when the label has no row: isTranslated is off and csvLineNo is at most 1.
    /// </summary>
    protected override string DefaultText
    {
        get { return fallbackUrlToOpen; }
    }

    protected override bool IsTextInitialised
    {
        get { return true; }
    }

    protected override void SetTextContent(string _text)
    {
        urlToOpen = _text;
    }

    protected override void CheckGetComponent()
    {
    }
}
