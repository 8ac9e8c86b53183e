using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The entry point for a label that uses a UnityEngine.UI.Text label. 
/// Replaced by a TMP version.
/// </summary>
[RequireComponent(typeof(Text))]
public class UILocLabelText : UILocLabelBase
{
    public bool forceUpperCase;

    /// <summary>
    /// The actual Text object this component is attached to.
    /// Fetched automatically during Refresh() (so don't access it until after that has been called.)
    /// </summary>
    public Text textLabel { get; private set; }
    /// <summary>
    /// Captured once, when the component is first fetched, so reverting restores the inspector font
    /// and size even after earlier overrides.
    /// </summary>
    private Font originalFont;
    private int originalTextSize;

    protected override bool IsTextInitialised
    {
        get { return textLabel != null; }
    }

    protected override void Init()
    {
        CheckGetComponent();
    }
    

    protected override void CheckGetComponent()
    {
        if (textLabel == null)
        {
            textLabel = GetComponent<Text>();
            if (textLabel == null)
            {
                throw new UnityException("Could not find Text component attached to '" + MeldaRia.Transforms.GetFullName(this.transform) + "'");
            }
            originalFont = textLabel.font;
            originalTextSize = textLabel.fontSize;
        }
    }

    protected override void SetTextContent(string _text)
    {
        if (forceUpperCase)
        {
            // ToUpper uses the current culture's casing rules.
            _text = _text.ToUpper();
        }
        this.textLabel.text = _text;
    }

    protected override void OverrideFont(FontOverrideScriptable _fontOverride)
    {
        if (_fontOverride != null && _fontOverride.font != null)
        {
            textLabel.font = _fontOverride.font;
            // Scales from the original size rather than the current one, so repeated refreshes do
            // not compound. With 30 and 1.2 the result is 36; the cast truncates, so 27.5 becomes
            // 27.
            textLabel.fontSize = (int)(originalTextSize * _fontOverride.fontSizePercentage);
        }
        else
        {
            //revert to original
            textLabel.font = originalFont;
            textLabel.fontSize = originalTextSize;
        }
    }
}
