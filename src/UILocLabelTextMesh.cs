using System;
using UnityEngine;
using TMPro;

/// <summary>
/// The entry point for a label that uses TMP.
/// </summary>
[RequireComponent(typeof(TMP_Text))]
public class UILocLabelTextMesh : UILocLabelBase {
    public bool forceUpperCase;

    /// <summary>
    /// The actual Text object this component is attached to.
    /// Fetched automatically during Refresh() (so don't access it until after that has been called.)
    /// </summary>
    public TMP_Text textMesh { get; private set; }

    /// <summary>
    /// Captured once on first fetch, so every override scales from, and reverts to, the inspector
    /// values.
    /// </summary>
    private TMP_FontAsset originalFont;
    private float originalTextSize;

    protected override bool IsTextInitialised
    {
        get { return textMesh != null; }
    }

    protected override void Init()
    {
        CheckGetComponent();
    }

    protected override void CheckGetComponent()
    {
        if (textMesh == null)
        {
            textMesh = GetComponent<TMP_Text>();
            if (textMesh == null)
            {
                throw new UnityException("Could not find TextMesh component attached to '" + MeldaRia.Transforms.GetFullName(this.transform) + "'");
            }
            originalFont = textMesh.font;
            originalTextSize = textMesh.fontSize;
        }
    }

    protected override void SetTextContent(string _text)
    {
        if (forceUpperCase)
        {
            // ToUpper uses the current culture's casing rules.
            _text = _text.ToUpper();
        }
        this.textMesh.text = _text;
    }

    protected override void OverrideFont(FontOverrideScriptable _fontOverride)
    {
        if (_fontOverride != null && _fontOverride.tmpFont != null)
        {
            // TMP sizes are floats, but the scaled size is truncated to a whole number: 36.5 times
            // 1 gives 36. Reverting restores the exact float.
            textMesh.fontSize = (int)(originalTextSize * _fontOverride.tmpFontSizePercentage);
            textMesh.font = _fontOverride.tmpFont;
        }
        else
        {
            //revert to original
            textMesh.font = originalFont;
            textMesh.fontSize = originalTextSize;
        }
    }
}
