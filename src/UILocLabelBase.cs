/*
 * Base for components that show a localised string: subclasses supply where the text goes, and
 * this class picks the text, applies the font override and fills numbered placeholders. LocManager
 * calls Refresh on every label under it when the language changes, and Start refreshes once if the
 * row is valid. Text set through SetTextDirectly takes priority over the CSV row until SetNewLocID
 * clears it.
 */
using System;
using UnityEngine;


public abstract class UILocLabelBase : MonoBehaviour
{
    /// <summary>
    /// 1-based CSV row number; the value 1 with isTranslated off means no row, which gives
    /// DefaultText.
    /// </summary>
    public int csvLineNo = 1;
    public bool isTranslated;
    public string[] substituteStrings;

    protected string rawText;

    protected abstract void Init();
    protected abstract void SetTextContent(string _text);
    protected abstract void CheckGetComponent();

    protected abstract bool IsTextInitialised { get; }

    protected virtual string DefaultText
    {
        get { return "[MISSING!]"; }
    }

    void Awake()
    {
        if (IsTextInitialised == false)
        {
            Init();
        }

    }

    void Start()
    {


        if (isTranslated)
        {
            // Only checks the row: the text is read again on each Refresh, so a language change
            // reaches the label (rawText holds text set directly).
            if (LocManager.instance.Get(csvLineNo, out string _))
            {
                Refresh();
            }
            else
            {
                Debug.LogError("Invalid loc text on '" + gameObject.name + " CSV Line No '" + csvLineNo + "')", this);
            }
        }
    }

    /// <summary>
    /// For internal use only. Gets the text from the link text, and forces it onto the UI element.
    /// </summary>
    public virtual void Refresh()
    {
        string textToShow;

        // Order of precedence: direct text, then the CSV row in the current language, then
        // DefaultText; a bad row yields an empty string from LocManager.Get and logs an error.
        if (string.IsNullOrEmpty(rawText) == false)
        {
            textToShow = rawText;
        }
        else if (isTranslated || csvLineNo > 1)
        {
            if (LocManager.instance.Get(csvLineNo, out textToShow) == false)
            {
                Debug.LogError("Invalid loc text on '" + MeldaRia.Transforms.GetFullName(this.transform) + "', CSV Line No '" + csvLineNo + "')", this);
            }
        }
        else
        {
            textToShow = DefaultText;
        }

        if (IsTextInitialised == false)
        {
            Init();
        }

        var fontOverride = LocManager.GetOverrideFont();
        OverrideFont(fontOverride);

        //sub any strings in
        if (substituteStrings != null)
        {
            for (int i = 0; i < substituteStrings.Length; i++)
            {
                // Placeholders are indices in brackets: with substituteStrings {"3"}, "Lives: [0]"
                // becomes "Lives: 3".
                textToShow = textToShow.Replace("[" + i + "]", substituteStrings[i]);
            }
        }

        SetTextContent(textToShow);
    }


    protected virtual void OverrideFont(FontOverrideScriptable _fontOverride)
    {

    }


    public void SetSubstituteStrings(string[] _subsituteStrings, bool _refreshText = false)
    {
        this.substituteStrings = _subsituteStrings;
        if (_refreshText)
        {
            Refresh();
        }
    }


    public void SetNewLocID(LocIDs _locId, bool _refreshText = true)
    {
        // Clearing rawText is needed, or the directly set text would keep winning over the new row
        // in Refresh.
        rawText = null;
        this.csvLineNo = (int)_locId;
        if (_refreshText)
        {
            Refresh();
        }
    }

    public void SetTextDirectly(string _text)
    {
        if (IsTextInitialised == false)
        {
            Init();
        }
        this.rawText = _text;
        Refresh();
    }
}
