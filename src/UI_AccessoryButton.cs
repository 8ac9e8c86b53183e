using UnityEngine;

/// <summary>
/// A button of the customise screen: tapping it tries its accessory on the character (the blank
/// button, with no item, takes that clothing type off). The character's OnAccessoryPreviewed then
/// refreshes the screen.
/// </summary>
public class UI_AccessoryButton : UI_ButtonBase
{
    public class AccessoryButtonInitData : ButtonInitData
    {
        public ClothingTypes ClothingType;
        public CharacterAccessories Accessories;

        public AccessoryButtonInitData(InventoryItem _item, ItemData _data, PlacementItem _placementItem, ClothingTypes _clothingType, CharacterAccessories _accessories)
            : base(_item, _data, _placementItem)
        {
            ClothingType = _clothingType;
            Accessories = _accessories;
        }
    }

    [Header("Hierarchy - Accessory")]
    [SerializeField] private GameObject selectedHierarchy = null;

    private ClothingTypes clothingType = ClothingTypes.NA;
    private CharacterAccessories accessories = null;

    public override void Init(ButtonInitData _data)
    {
        base.Init(_data);

        AccessoryButtonInitData data = (AccessoryButtonInitData)_data;
        clothingType = data.ClothingType;
        accessories = data.Accessories;

        // Selected when it shows what the character has on for this type (nothing, for the
        // blank button).
        ItemData equiped = accessories.GetEquipedItem(clothingType);
        SetSelected(itemData == null ? equiped == null : equiped != null && equiped.ItemId == itemData.ItemId);
    }

    public void SetSelected(bool _selected)
    {
        if (selectedHierarchy != null)
        {
            selectedHierarchy.SetActive(_selected);
        }
    }

    public override void Pickup()
    {
        base.Pickup();
        accessories.SpawnAccessory(clothingType, itemData);
    }
}
