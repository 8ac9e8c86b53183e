/*
 * Keeps an in-memory count for every Currency value and mirrors each count to PlayerPrefs under
 * the prefix plus the enum name, for example "Currency_Coins". The constructor loads every count,
 * so every enum value is always present as a key.
 */
using System.Collections.Generic;
using UnityEngine;

public class Currencies
{
    private const string playerPrefsPrefix = "Currency_";
    public Dictionary<Currency, int> items = new Dictionary<Currency, int>();

    public Currencies()
    {
        Load();
    }

    public void Save(Currency _item, bool _flush = true)
    {
        PlayerPrefs.SetInt(playerPrefsPrefix + _item, items[_item]);
        if (_flush == true)
        {
            PlayerPrefs.Save();
        }
    }

    public void SaveAll()
    {
        foreach (var item in items.Keys)
        {
            // Writes each key without flushing so the single PlayerPrefs.Save below commits the
            // whole batch at once.
            Save(item, false);
        }
        PlayerPrefs.Save();
    }

    public void Load()
    {
        var enumValues = (Currency[])System.Enum.GetValues(typeof(Currency));

        foreach (var item in enumValues)
        {
            items[item] = PlayerPrefs.GetInt(playerPrefsPrefix + item, 0);
        }
    }
}
