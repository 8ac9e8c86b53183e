using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Loads every row of the string table once and hands out cells by 1-based row number and language
/// column.
/// </summary>
public class LocManager : MonoBehaviour
{
    /// <summary>
    /// Path is relative to a Resources folder and has no extension, as Resources.Load expects.
    /// </summary>
    public const string locFileName = "CSVs/Loc_Strings";
    public const string locFileNameFull = "Assets/Resources/" + locFileName + ".csv";
    private const string playerPrefsKey = "CurrentLanguage";

    public LocLanguages currentLanguage { get; private set; }

    private FontOverrideScriptable[] fontOverrides;
    private LanguageStrings[] allText;
    public static LocManager instance;


    void Awake()
    {
        if (instance != null)
        {
            // Only one LocManager may exist; a second one throws instead of replacing the first.
            throw new UnityException("Singleton instance already created");
        }

        instance = this;
        // Fonts and strings load in Awake so that labels calling Get from their Start find them
        // ready.
        LoadFontOverrides();
        allText = GetLanguageStrings();
    }

    void Start()
    {
        // A saved choice wins over the installed language. It is stored as an int, so LocLanguages
        // must keep its numbering.
        SetLanguage((LocLanguages)PlayerPrefs.GetInt(playerPrefsKey, (int)GetInstalledLanguage()));
    }

    void LoadFontOverrides()
    {
        // Assumes LocLanguages values run from 0 to count-1 with no gaps, because each index is
        // cast back to the enum.
        int countOfLanguages = Enum.GetValues(typeof (LocLanguages)).Length;
        fontOverrides = new FontOverrideScriptable[countOfLanguages];
        for (int i = 0; i < countOfLanguages; i++)
        {
            var lang = (LocLanguages) i;
            // For example "Localisation/English_FontOverride". The slot stays null when no asset
            // exists; English alone may have none without a warning.
            fontOverrides[i] = Resources.Load<FontOverrideScriptable>("Localisation/" + lang + "_FontOverride");
            //warn about missing overrides (for non english)
            if (fontOverrides[i] == null && lang != LocLanguages.English)
            {
                Debug.LogWarning("No FontOverride found for " + lang);
            }
        }
    }

    /// <summary>
    /// For initial set up, do not expose.
    /// </summary>
    public static LanguageStrings[] GetLanguageStrings()
    {
        //load CSV
        string csvFileNameNoExtension = locFileName;
        var locFile = Resources.Load<TextAsset>(csvFileNameNoExtension);
        if (locFile == null)
        {
            throw new UnityException("Could not open CSV file Resources/" + csvFileNameNoExtension);
        }

        string text = locFile.text;

        //replace all carriage returns with just a new line (WIN -> UNIX)
        text = text.Replace("\r\n", "\n");

        //split into array on a line by line basis
        string[] splitter2 = {"\n"};
        // The "\r\n" replacement must happen first, or a stray "\r" would stay at the end of each
        // row's last column.
        string[] lines = text.Split(splitter2, StringSplitOptions.None);
        List<LanguageStrings> linesOfText = new List<LanguageStrings>();

        int countOfLanguages = Enum.GetValues(typeof (LocLanguages)).Length;

        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i];
            // Blank lines are dropped and do not count, so row N is the Nth kept line, not the Nth
            // line of the file.
            if (line != " " && string.IsNullOrEmpty(line.Trim()) == false)
            {
                // Drops the first column (the key). With no tab, IndexOf gives -1, so the whole
                // line is kept. "KEY\tHello\tHola" gives {"Hello","Hola"}.
                string[] splitLine = line.Substring(line.IndexOf('\t') + 1).Split('\t');

                // Too few columns throws; extra columns are kept and never read. The reported line
                // index starts at 0.
                if (splitLine.Length < countOfLanguages)
                {
                    throw new UnityException("Error parsing 'Loc_Strings.csv' line " + i + ": Incorrect number of columns (has " + splitLine.Length + ", expected " + countOfLanguages + "\n" + line);
                }

                //replace all "\n" in the CSV with an actual carriage return
                for (int j = 0; j < splitLine.Length; j++)
                {
                    // Turns the two characters backslash and n into a real line break.
                    splitLine[j] = splitLine[j].Replace("\\n", "\n");
                }

                linesOfText.Add(new LanguageStrings(splitLine));
            }
        }

        return linesOfText.ToArray();
    }




    /// <summary>
    /// Change the language, e.g. call from pause menu
    /// </summary>
    public void SetLanguage(LocLanguages _language)
    {
        currentLanguage = _language;
        // Does not persist the choice; call SaveLanguageSelection for that.
        RefreshAllLocalizedText();
    }

    /// <summary>
    /// For internal use (refreshes all localizable items).
    /// You may need to also call this from some of your code if you are adding stuff on the fly etc.
    /// </summary>
    public void RefreshAllLocalizedText()
    {
        // Only labels under this GameObject are refreshed, inactive ones included.
        UILocLabelBase[] auto = gameObject.GetComponentsInChildren<UILocLabelBase>(true);
        for (int i = 0; i < auto.Length; i++)
        {
            auto[i].Refresh();
        }
    }


    public void SaveLanguageSelection()
    {
        PlayerPrefs.SetInt(playerPrefsKey, (int)currentLanguage);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Gets a string using the given csv line number (line 1 is the first line)
    /// Returns true if the string is valid, false otherwise (sets '_output' to an empty string in this situation)
    /// </summary>
    /// <param name="_csvLineNo">CSV line no to get from, line 1 is the first line.</param>
    /// <param name="_output">Loc string output, or an empty string if the result is false.</param>
    /// <param name="_language">Specific language to use.</param>
    public bool Get(int _csvLineNo, out string _output, LocLanguages _language)
    {
        //range check, return empty string if outside range
        if (_csvLineNo < 1 || _csvLineNo > allText.Length)
        {
            _output = string.Empty;
            return false;
        }

        // Rows are 1-based: with 10 rows, 10 reads allText[9], while 0 and 11 are rejected above.
        LanguageStrings text = allText[_csvLineNo - 1];
        _output = text.Get(_language);
        return true;
    }

    /// <summary>
    /// Gets a string using the given csv line number (line 1 is the first line)
    /// Returns the string. Returns an empty string if it breaks (wrong column/row)
    /// </summary>
    /// <param name="_csvLineNo">CSV line no to get from, line 1 is the first line.</param>
    /// <param name="_language">Language to use (first column is 0)</param>
    public string Get(int _csvLineNo, LocLanguages _language)
    {
        //range check, return empty string if outside range
        if (_csvLineNo < 1 || _csvLineNo > allText.Length)
        {
            return string.Empty;
        }
        
        LanguageStrings text = allText[_csvLineNo - 1];
        return text.Get(_language);
    }

    /// <summary>
    /// Gets a string using the given locID (line 1 is the first line)
    /// Returns the string. Returns an empty string if it breaks (wrong column/row)
    /// </summary>
    /// <param name="_locID">Loc ID to try and load string using</param>
    /// <param name="_language">Language to use (first column is 0)</param>
    public string Get(LocIDs _locID, LocLanguages _language)
    {
        // The LocIDs value must equal the row number in the table.
        return Get((int)_locID, _language);
    }

    /// <summary>
    /// Current language version.
    /// Returns true if the string is valid, false otherwise (sets '_output' to an empty string in this situation)
    /// </summary>
    /// <param name="_csvLineNo">CSV line no to get from, line 1 is the first line.</param>
    /// <param name="_output">Loc string output, or an empty string if the result is false.</param>
    public bool Get(int _csvLineNo, out string _output)
    {
        //range check, return empty string if outside range
        if (_csvLineNo < 1 || _csvLineNo > allText.Length)
        {
            _output = string.Empty;
            return false;
        }

        LanguageStrings text = allText[_csvLineNo - 1];
        _output = text.Get(currentLanguage);
        return true;
    }

    /// <summary>
    /// Current language version 
    /// Gets a string using the given csv line number (line 1 is the first line)
    /// Returns an empty string if it breaks (wrong column/row)
    /// </summary>
    /// <param name="_csvLineNo">CSV line no to get from, line 1 is the first line.</param>
    public string Get(int _csvLineNo)
    {
        //range check, return empty string if outside range
        if (_csvLineNo < 1 || _csvLineNo > allText.Length)
        {
            return string.Empty;
        }

        LanguageStrings text = allText[_csvLineNo - 1];
        return text.Get(currentLanguage);
    }

    /// <summary>
    /// Current language version 
    /// Gets a string using the given csv line number (line 1 is the first line)
    /// Returns an empty string if it breaks (wrong column/row)
    /// </summary>
    /// <param name="_locID">Loc ID to try and load string using</param>
    public string Get(LocIDs _locID)
    {
        return Get((int)_locID);
    }

    public string GetLater(string _input)
    {
        return _input;
    }

    LocLanguages GetInstalledLanguage()
    {
        // Always English here, so without a saved choice the game starts in English.
        return LocLanguages.English;
    }

    public class LanguageStrings
    {
        public string[] strings;

        public LanguageStrings(string[] _strings)
        {
            strings = _strings;
        }

        public string Get(LocLanguages _language)
        {
            // Parsing guarantees at least one column per language, so any LocLanguages value
            // indexes inside the row.
            return strings[(int)_language];
        }
    }

    public static Font GetLanguageOverrideFont()
    {
        // Reads .font directly, so an override asset must exist for the current language.
        // GetOverrideFont returns the possibly null asset instead.
        return instance.fontOverrides[(int) instance.currentLanguage].font;
    }

    public static TMP_FontAsset GetLanguageOverrideTMPFont()
    {
        return instance.fontOverrides[(int) instance.currentLanguage].tmpFont;
    }

    public static FontOverrideScriptable GetOverrideFont()
    {
        return instance.fontOverrides[(int) instance.currentLanguage];
    }
}
