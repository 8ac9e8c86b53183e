/*
 * Tracks, for each clothing slot, a socket transform under a configured locator, the item being
 * previewed there and the inventory item actually applied. Init builds the slot dictionary once
 * from locatorData, and most methods call it first so they work even before Awake. SpawnAccessory
 * and DeleteSpawnedAccessory manage the preview object under a socket. ApplyPreview commits
 * previews to the inventory and to the given hatchimal's saved accessories, and Refresh respawns
 * accessories from a hatchimal's saved instance ids. Listeners learn of previews through
 * OnAccessoryPreviewed and of applied items through OnAccessoryApplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(CharacterArt))]
public class CharacterAccessories : MonoBehaviour
{
    [SerializeField] LocatorData[] locatorData;
    /// <summary>
    /// Null until Init runs; a non-null value marks the component as initialised.
    /// </summary>
    Dictionary<ClothingTypes, EquipedData> equipmentData;

    public Action<ClothingTypes, InventoryItem> OnAccessoryApplied;
    public Action<ClothingTypes, ItemData> OnAccessoryPreviewed;

    public EquipedData[] AllEquipment
    {
        // Returns a new array each call, in the dictionary's order.
        get { return equipmentData.Values.ToArray(); }
    }

    public CharacterArt MyCharacterArt { get; private set; }

    private void Awake()
    {
        Init();
    }

    internal void Init()
    {
        // Makes Init run once; a second call, including the one from SetArt, does not rebuild
        // sockets.
        if (equipmentData != null)
            return;

        MyCharacterArt = GetComponent<CharacterArt>();

        equipmentData = new Dictionary<ClothingTypes, EquipedData>();
        for (int i = 0; i < locatorData.Length; i++)
        {
            LocatorData temp = locatorData[i];
            // A slot type listed twice throws; entries added before it remain, and since
            // equipmentData is already set, later Init calls do not retry.
            if (equipmentData.ContainsKey(temp.Type))
                throw new UnityException(string.Format("Equipment key {0} already exists in Accessory Locator!", temp.Type.ToString()));

            // Each slot gets its own child object as a socket, so clearing a slot removes only
            // spawned accessories and not the locator's own children.
            GameObject tempSocketGo = new GameObject("Socket_" + temp.Type.ToString());
            tempSocketGo.transform.SetParent(temp.Locator, false);

            EquipedData equipedData = new EquipedData();
            equipedData.Locator = tempSocketGo.transform;

            equipmentData.Add(temp.Type, equipedData);
        }
    }

    private void OnDestroy()
    {
        // Destroys the socket objects created in Init, and with them any spawned accessories.
        foreach (KeyValuePair<ClothingTypes, EquipedData> keyValuePair in new Dictionary<ClothingTypes, EquipedData>(equipmentData))
        {
            Destroy(keyValuePair.Value.Locator.gameObject);
        }
    }

    public void SetArt(CharacterArt _art)
    {
        // Only swaps the art reference; sockets built earlier are kept because Init returns early.
        MyCharacterArt = _art;
        Init();
    }

    /// <summary>
    /// For each slot, looks up the first unplaced inventory item matching the previewed ItemId,
    /// swaps it in for the applied item if they differ, updates placement and the hatchimal's saved
    /// accessory ids, and saves the hatchimal.
    /// </summary>
    public void ApplyPreview(InventoryItem_Hatchimal _item)
    {
        InventoryFilter filter = new InventoryFilter();

        List<InventoryItem> searchedItems = new List<InventoryItem>();

        int accessoryCount = 0;

        foreach (KeyValuePair<ClothingTypes,EquipedData> keyValuePair in equipmentData)
        {
            //Always attempt to apply the first Item with a matching TypeId

            InventoryItem appliedItem = keyValuePair.Value.AppliedItem;

            ItemData previewItem = keyValuePair.Value.PreviewItem;

            InventoryItem inventoryPreview = null;

            if (previewItem != null)
            {
                filter.AddFilter(FilterSetting.ItemID, ComparisonOperators.Equals, previewItem.ItemId, false, true);
                filter.SetUnplacedOnlyFilter(true);

                // Only unplaced items match, so an item already placed anywhere is not picked;
                // with no match inventoryPreview stays null.
                searchedItems = GameMaster.InventoryManager.FilterItems(filter);
                if (searchedItems.Count > 0)
                {
                    inventoryPreview = searchedItems[0];
                }
            }

            // Equal references, including both null, leave the slot unchanged.
            if (appliedItem != inventoryPreview)
            {
                // The old item is removed only when a replacement was found or the preview was
                // cleared; if the preview is the applied item itself, no unplaced copy is found
                // and the applied item stays.
                if ((previewItem != null && inventoryPreview != null && appliedItem != null) ||
                    (previewItem == null && appliedItem != null))
                {
                    //Delete Spawned is applied is different to Preview (and it is not null)
                    DeleteSpawnedAccessory(appliedItem.ItemInfo.PlacementData.ClothingType);

                    GameMaster.InventoryManager.SetItemUnplaced(appliedItem.InstanceId_Hash);

                    PlayFabManager.AddEvent(new PlayFabEvent_AccessoryPlacedOrRemoved(appliedItem.InstanceId, _item.InstanceId, false));

                    equipmentData[keyValuePair.Key].AppliedItem = null;

                    // An empty id marks the slot as empty in the saved data, which Refresh treats
                    // as nothing equipped.
                    _item.SetAccessory(keyValuePair.Key, string.Empty);
                }

                if (inventoryPreview != null)
                {
                    GameMaster.InventoryManager.SetItemPlaced(inventoryPreview.InstanceId_Hash);

                    PlayFabManager.AddEvent(new PlayFabEvent_AccessoryPlacedOrRemoved(inventoryPreview.InstanceId, _item.InstanceId, true));

                    // Counts only slots that received a newly placed item; the total feeds the
                    // achievement below.
                    accessoryCount++;

                    equipmentData[keyValuePair.Key].AppliedItem = inventoryPreview;

                    _item.SetAccessory(keyValuePair.Key, inventoryPreview.InstanceId);

                    string itemEquipped;
                    itemEquipped = LocManager.instance.Get(inventoryPreview.ItemInfo.DisplayName, LocLanguages.English);

                    Dictionary<string, string> eventAccSwrve = new Dictionary<string, string>() { { "ItemEquipped", itemEquipped.ToString() } };
                    GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.Accessory_Equiped, eventAccSwrve);
                }
            }

            // Saves the hatchimal on every slot iteration, whether or not the slot changed.
            GameMaster.InventoryManager.SaveItem(_item);

        }
        if (accessoryCount > 0)
        {
            GameMaster.AchievementManager.ProgressAchievement(AchievementTypes.HatchiFashionista, accessoryCount);
        }
    }

    public void Refresh(InventoryItem_Hatchimal _fromitem)
    {
        Init();

        // Walks the types 64, 32, 16, 8, 4, 2 (six values, halving each time), stopping before 1,
        // and casts each to ClothingTypes.
        for (int type = 64; type > 1; type >>= 1)
        {
            ClothingTypes clothingType = (ClothingTypes)type;

            string instanceId = _fromitem.GetAccessory(clothingType);

            if (string.IsNullOrEmpty(instanceId))
            {
                // A slot with no saved id has its spawned preview removed; AppliedItem is left as
                // it was.
                if (equipmentData.ContainsKey(clothingType))
                {
                    DeleteSpawnedAccessory(clothingType);
                }
            }
            else
            {
                // The indexer below needs a locator entry for this type, so saved ids are expected
                // only for configured slots.
                InventoryItem invItem = GameMaster.InventoryManager.Get(instanceId);

                // SpawnAccessory also sets PreviewItem to this item, so preview and applied agree
                // after a refresh.
                SpawnAccessory(clothingType, invItem.ItemInfo);

                equipmentData[clothingType].AppliedItem = invItem;
            }

            // Fires for each configured slot visited, whether or not it changed.
            if (OnAccessoryApplied != null && equipmentData.ContainsKey(clothingType))
                OnAccessoryApplied(clothingType, equipmentData[clothingType].AppliedItem);
        }
    }

    /// <summary>
    /// The slot is always cleared first, so a null item simply empties it and returns null.
    /// </summary>
    public PlacementItem SpawnAccessory(ClothingTypes _type, ItemData _clothingItem)
    {
        Init();

        DeleteSpawnedAccessory(_type);

        if (_clothingItem != null)
        {
            // Dress and Shirt or Pant cannot show together: a dress clears both, and a shirt or
            // pant clears the dress preview; applied items are untouched.
            if (_type == ClothingTypes.Dress)
            {
                DeleteSpawnedAccessory(ClothingTypes.Shirt);
                DeleteSpawnedAccessory(ClothingTypes.Pant);
            }
            else if (_type == ClothingTypes.Shirt || _type == ClothingTypes.Pant)
            {
                DeleteSpawnedAccessory(ClothingTypes.Dress);
            }

            PlacementManager.NewWorldInstanceID();
            // Spawned as a transient item under this slot's socket and cast to the accessory type.
            PlacementItemAccessory accessoryItem = PlacementManager.SpawnIndependentItem(_clothingItem, GetLocator(_type), new ItemSpawnData { flags = PlacementItem.ItemFlags.Transient, deferred = false, fromLoad = false, }) as PlacementItemAccessory;
            accessoryItem.SetOwningCharacter(MyCharacterArt.BodyType, MyCharacterArt);

            equipmentData[_type].PreviewItem = _clothingItem;

            // Copies this character's layer onto the accessory hierarchy so both render on the
            // same layer.
            HatchiUtils.ChangeLayersRecursively(accessoryItem.gameObject, gameObject.layer);

            if (OnAccessoryPreviewed != null)
                OnAccessoryPreviewed(_type, _clothingItem);

            return accessoryItem;
        }

        return null;
    }

    /// <summary>
    /// Clears the preview and destroys everything under the socket; the applied item and inventory
    /// placement are unchanged.
    /// </summary>
    void DeleteSpawnedAccessory(ClothingTypes _type)
    {
        Init();

        if (!equipmentData.ContainsKey(_type))
            return;

        equipmentData[_type].PreviewItem = null;

        if (OnAccessoryPreviewed != null)
            OnAccessoryPreviewed(_type, null);

        Transform parent = GetLocator(_type);
        if (parent)
        {
            MeldaRia.Transforms.RemoveAllChildren(parent);
        }
    }

    public Transform GetLocator(ClothingTypes _type)
    {
        // Null for types with no locator entry.
        return (equipmentData.ContainsKey(_type)) ? equipmentData[_type].Locator : null;
    }

    /// <summary>
    /// Gets the equiped clothing item reference for the matching clothing type category.
    /// Use GetEquipment instead for more data
    /// </summary>
    public ItemData GetEquipedItem(ClothingTypes _type)
    {
        EquipedData equipedData = GetEquipment(_type);
        if (equipedData != null)
        {
            if (equipedData.PreviewItem != null)
            {
                return equipedData.PreviewItem;
            }
            else if (equipedData.AppliedItem != null)
            {
                return equipedData.AppliedItem.ItemInfo;
            }
        }

        return null;
    }

    public EquipedData GetEquipment(ClothingTypes _type)
    {
        return (equipmentData.ContainsKey(_type)) ? equipmentData[_type] : null;
    }

    public ItemData GetAppliedItem(ClothingTypes _type)
    {
        // Unlike GetEquipedItem, ignores any preview and reports only the applied item.
        EquipedData equipedData = GetEquipment(_type);
        if (equipedData != null)
        {
            if (equipedData.AppliedItem != null)
            {
                return equipedData.AppliedItem.ItemInfo;
            }
        }

        return null;
    }

    [Serializable]
    public class LocatorData
    {
        public Transform Locator;
        /// <summary>
        /// Defaults to NA until set in the Inspector.
        /// </summary>
        public ClothingTypes Type = ClothingTypes.NA;
    }

    /// <summary>
    /// Runtime state for one slot: Locator is the created socket, not the configured locator.
    /// </summary>
    public class EquipedData
    {
        public Transform Locator;
        public ItemData PreviewItem;
        public InventoryItem AppliedItem;
    }


}
