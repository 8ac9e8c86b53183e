/*
 * Extends InventoryItem with six clothing slots, each holding a string that is empty when nothing
 * is worn. The slots are saved as two pipe-separated custom-data strings: hat|accessory|dress
 * under "hatAccDress" and shirt|pant|held under "shirtPantHeld". They are loaded back from those
 * strings after the base loader has run.
 */
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class InventoryItem_Hatchimal : InventoryItem
{
    private Dictionary<ClothingTypes, string> accessories = new Dictionary<ClothingTypes, string>();

    public InventoryItem_Hatchimal(ItemInstance _item): base(_item)
    {
        accessories[ClothingTypes.Hat] = string.Empty;
        accessories[ClothingTypes.Accessory] = string.Empty;
        accessories[ClothingTypes.Dress] = string.Empty;
        accessories[ClothingTypes.Shirt] = string.Empty;
        accessories[ClothingTypes.Pant] = string.Empty;
        accessories[ClothingTypes.Held] = string.Empty;
    }

    internal override void LoadFromCustomData(Dictionary<string, string> _inData)
    {
        base.LoadFromCustomData(_inData);

        // A null input leaves the slots as they were. The base call has already stored null as
        // CustomData.
        if (_inData == null)
            return;

        string dataHatAccDress = string.Empty;

        // When the key is missing, the nested += sets the string to "||", and "||" is also the
        // value appended, so the result is three empty slots. For example, only hatAccDress =
        // "h|a|d" gives "h|a|d|||", which splits into h, a, d and three empties.
        dataHatAccDress += _inData.ContainsKey("hatAccDress") ? _inData["hatAccDress"] : dataHatAccDress += "||";
        dataHatAccDress += _inData.ContainsKey("shirtPantHeld") ? "|" + _inData["shirtPantHeld"] : "|||";

        // split[5] needs at least five separators in total, which holds when each stored value has
        // exactly two; fewer throws IndexOutOfRangeException.
        string[] split = dataHatAccDress.Split('|');

        accessories[ClothingTypes.Hat] = split[0];
        accessories[ClothingTypes.Accessory] = split[1];
        accessories[ClothingTypes.Dress] = split[2];
        accessories[ClothingTypes.Shirt] = split[3];
        accessories[ClothingTypes.Pant] = split[4];
        accessories[ClothingTypes.Held] = split[5];
    }
    internal override Dictionary<string, string> MakeCustomSaveData()
    {
        Dictionary<string, string> retval = base.MakeCustomSaveData();

        // Values are joined verbatim, so a slot value containing '|' would shift the later slots
        // on load.
        retval["hatAccDress"] = accessories[ClothingTypes.Hat] + "|" +
            accessories[ClothingTypes.Accessory] + "|" +
            accessories[ClothingTypes.Dress];

        retval["shirtPantHeld"] = accessories[ClothingTypes.Shirt] + "|" +
            accessories[ClothingTypes.Pant] + "|" +
            accessories[ClothingTypes.Held];
        
        return retval;
    }

    #region Public Functions
    public void SetAccessory(ClothingTypes _type, string _accessory)
    {
        accessories[_type] = _accessory;
    }
    public string GetAccessory(ClothingTypes _type)
    {
        // Returns null, not empty, for a type that has no slot. SetAccessory can add new types.
        if (!accessories.ContainsKey(_type))
            return null;

        return accessories[_type];
    }

    public Dictionary<ClothingTypes, string> GetAccessories()
    {
        // Returns the live dictionary, so edits to it change this item.
        return accessories;
    }

    public Dictionary<ClothingTypes, string> GetAccessoriesDefaults()
    {
        Dictionary<ClothingTypes, string> retval = new Dictionary<ClothingTypes, string>();

        foreach(KeyValuePair<ClothingTypes, string> kvp in accessories)
        {
            // Each slot value is looked up through InventoryManager.Get. Slots for which that
            // returns null are left out, and the rest map to the found item's catalog ItemId.
            InventoryItem itemToCheck = GameMaster.InventoryManager.Get(kvp.Value);
            if(itemToCheck != null)
            {
                retval.Add(kvp.Key, itemToCheck.ItemInfo.ItemId);
            }
        }

        return retval;
    }
    #endregion
}
