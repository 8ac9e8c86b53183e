/*
 * One spinning column of a three-column name picker, showing the previous, selected and next word.
 * Words come from a CSV resource that is parsed once into a static dictionary shared by all
 * instances. Each instance then lazily takes the word array for its own column.
 * RandomizeSelectedOption, ScrollUp and ScrollDown move the selection with wraparound and rewrite
 * the three labels. Value reads the current word, so one of those calls must come first to load
 * the options.
 */
using System;
using System.Collections.Generic;
using MeldaRia;
using UnityEngine;

public class UI_WorldNameSelector : MonoBehaviour
{
    /// <summary>
    /// The enum order doubles as the CSV column index: column 0 is FirstAdjective, 1 is
    /// SecondAdjective and 2 is Noun.
    /// </summary>
    public enum Columns
    {
        FirstAdjective,
        SecondAdjective,
        Noun
    }

    [SerializeField]
    private Columns wordColumn = Columns.FirstAdjective;
    
    [SerializeField]
    private UILocLabelBase nextLabel = default(UILocLabelBase);

    [SerializeField]
    private UILocLabelBase selectedLabel = default(UILocLabelBase);

    [SerializeField]
    private UILocLabelBase prevLabel = default(UILocLabelBase);

    // All the names that we want to spin between.
    private static Dictionary<LocLanguages, Names> nameDict = null;
    /// <summary>
    /// Null until CheckLoadOptions runs; after that it is the shared array for wordColumn.
    /// </summary>
    private string[] options = null;
    private int selectedIdx = 0;

    public string Value
    {
        get
        {
            // Throws if options has not been loaded, so it needs a prior randomize or scroll call.
            return options[selectedIdx];
        }
    }

    private void CheckLoadOptions()
    {
        if (options == null)
        {
            CheckLoadNameDict();
            // The language is fixed to English whatever the device language is.
            LocLanguages curLang = LocLanguages.English;
            options = nameDict[curLang].GetNameArray(wordColumn);
        }
    }

    [Serializable]
    public class Names
    {
        public string[] firstAdjectives;
        public string[] secondAdjectives;
        public string[] nouns;

        public string[] GetNameArray(Columns _column)
        {
            switch (_column)
            {
                case Columns.FirstAdjective:
                    return firstAdjectives;
                case Columns.SecondAdjective:
                    return secondAdjectives;
                case Columns.Noun:
                    return nouns;
                default:
                    // Only reached for a Columns value outside the three declared members.
                    throw new UnityException("Unhandled column '" + _column + "'");
            }
        }
    }

    /// <summary>
    /// Loads our localised names from WorldNames.csv and stores them in a static dictionary for later use.
    /// </summary>
    private static void CheckLoadNameDict()
    {
        // Returns early after the first load, so later selectors reuse the parsed data.
        if (nameDict != null)
        {
            return;
        }

        nameDict = new Dictionary<LocLanguages, UI_WorldNameSelector.Names>();

        // Loads the resource at CSVs/WorldNames under a Resources folder.
        TextAsset csv = Resources.Load<TextAsset>("CSVs/WorldNames");
        string text = csv.text;
        // Strips every space in the file, so a cell such as "Big Sky" becomes "BigSky".
        text = text.Replace(" ", string.Empty);

        List<string>[] nameCategories = new List<string>[3];
        for(int i = 0; i < nameCategories.Length; i++)
        {
            nameCategories[i] = new List<string>();
        }

        // Use the built in CSV reader.
        List<string[]> parsedCSV = CSV.PopulateFromCSV(text, true);

        for(int i = 0; i < parsedCSV.Count; i++)
        {
            string[] nameLine = parsedCSV[i];

            // Rows may have up to three cells; a fourth cell throws.
            if(nameLine.Length > 3)
            {
                throw new UnityException("Number of columns in WorldNames.csv line '" + i + "' exceeded expected amount:\n'" + nameLine + "'");
            }

            for(int j = 0; j < nameLine.Length; ++j)
            {
                var name = nameLine[j];

                // Empty cells are skipped, so columns can differ in length: the row
                // "Sunny,,Meadow" adds Sunny to the first adjectives and Meadow to the nouns.
                if(!string.IsNullOrEmpty(name))
                {
                    nameCategories[j].Add(name);
                }
            }
        }

        UI_WorldNameSelector.Names names = new UI_WorldNameSelector.Names()
		{
			firstAdjectives = nameCategories[(int)UI_WorldNameSelector.Columns.FirstAdjective].ToArray(),
			secondAdjectives = nameCategories[(int)UI_WorldNameSelector.Columns.SecondAdjective].ToArray(),
			nouns = nameCategories[(int)UI_WorldNameSelector.Columns.Noun].ToArray()
		};

        LocLanguages englishTempLang = LocLanguages.English;

        // Guards against adding the English entry twice to the dictionary.
        if(nameDict.ContainsKey(englishTempLang) == true)
        {
            throw new UnityException("World names already added for language '" + englishTempLang + "', being called twice?");
        }

        nameDict.Add(englishTempLang, names);
    }

    public void RandomizeSelectedOption()
    {
        CheckLoadOptions();
        // The integer overload of Random.Range excludes its upper bound, so the index lies between
        // 0 and Length-1.
        SetSelectedOption(UnityEngine.Random.Range(0, options.Length));
    }

    private void SetSelectedOption(int _selectedIdx)
    {
        CheckLoadOptions();

        // With three options, an index of 3 becomes 0 and an index of -1 becomes 2.
        selectedIdx = WrapIndex(_selectedIdx);

        // With options {A, B, C} and index 0, the labels read C, A, B from previous to next.
        prevLabel.SetTextDirectly(options[WrapIndex(selectedIdx - 1)]);
        selectedLabel.SetTextDirectly(options[WrapIndex(selectedIdx)]);
        nextLabel.SetTextDirectly(options[WrapIndex(selectedIdx + 1)]);
    }

    /// <summary>
    /// Takes in an index and wraps it around the list.
    /// e.g. if we have options: {"Small", "Medium", "Large"}
    /// WrapIndex(-1) = 2
    /// WrapIndex(3) = 0
    /// WrapIndex(4) = 1
    /// </summary>
    private int WrapIndex(int _index)
    {
        // Adds or subtracts Length only once, so input must lie between -Length and 2*Length-1; a
        // step of one from a valid index always does.
        if (_index >= options.Length)
        {
            _index -= options.Length;
        }
        else if(_index < 0)
        {
            _index += options.Length;
        }
        return _index;
    }

    public void ScrollUp()
    {
        // ScrollUp moves to the next word and ScrollDown to the previous one, each wrapping at the
        // ends.
        SetSelectedOption(selectedIdx + 1);
    }

    public void ScrollDown()
    {
        SetSelectedOption(selectedIdx - 1);
    }
}
