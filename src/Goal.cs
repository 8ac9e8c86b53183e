/*
 * Builds goal definitions and story chapters from CSV rows and tracks progress on each goal. A
 * Goal parses one row of Goals.csv, resolves its optional specific item or item category, and
 * stores localised text and an icon for its type. A GoalChapter parses one row of GoalStories.csv,
 * looks up its goals by id through GoalSystem.FindGoal, and passes each progress call on to every
 * goal it holds. A goal counts progress only after StartGoalNow has set its start time and
 * baseline, and only for calls whose type and item match. Progress is saved through MakeSaveData
 * and restored through LoadFromSaveData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Goal
{
    /// <summary>
    /// The constructor does not assign this, so it keeps its default of 1 after parsing.
    /// </summary>
    public int playerLevelRequired = 1;

    public enum Categories
    {
        General,
        Building,
        Characters,
        Minigames
    }

    /// <summary>
    /// Members are parsed from the GoalType column by name, so renaming one breaks every CSV row
    /// that uses the old name. The type decides which progress calls count, which text and icon are
    /// picked, and where NavigateToRelevantPartOfGame sends the player.
    /// </summary>
    public enum GoalTypes
    {
        UnlockPlots,
        IncreaseGiggleTreeLevel,
        IncreasePlayerLevel,
        BuildingCollect,
        TapItems,
        CollectCoins,
        CollectGems,
        UpgradeHouse,
        VisitorCollect,
        SpendCoins,
        SpendGems,
        PlaceSpecificItem,
        PlaceItemCategory,
        Hatch,
        EquipAccessories,
        AddFriend,
        SendSticker,
        SendGift,
        ReceiveSticker,
        ReceiveGift,
        AssignToHouse,
        HatchFactorPlay,
        HatchFactorReachRound,
        HatchFactorReachScore,
        FriendshipFarmPlay,
        FriendshipFarmReachScore,
        FriendshipFarmCollectGoldFruits
    }

    public GoalTypes goalType;
    public string goalId;
    public int targetAmount;
    /// <summary>
    /// Inside this class it is changed by AddProgress, ForceComplete, LoadFromSaveData and
    /// StartGoalNow.
    /// </summary>
    public int CurrentAmount { get; private set; }
    /// <summary>
    /// Non-null only when the SpecificItemID column was filled in. When set, item matching compares
    /// against this item and ignores itemCategory.
    /// </summary>
    public ItemData itemData;
    /// <summary>
    /// Keeps the enum's default value when the ItemCategory column is blank.
    /// </summary>
    public ItemCategories itemCategory;
    public int skipGems;
    public string title = string.Empty;
    public string description = string.Empty;

    // Loc helper variables
    public string[] locSubStrings;

    /// <summary>
    /// The constructor does not set this, and in this class only LoadFromSaveData fills it. It is
    /// sent with every progress event, so it is null in those events until save data has been
    /// loaded.
    /// </summary>
    public string uniqueId;

    /// <summary>
    /// Starts at 0 and is set by StartGoalNow. AddProgress ignores anything within 1.5 seconds of
    /// it, so before StartGoalNow any progress reported while Time.time is below 1.5 is dropped.
    /// </summary>
    private float goalStartTime;

    /// <summary>
    /// The row is indexed by the CSVCols values, so it needs at least seven entries or an index
    /// exception is thrown. GoalType is required: a blank or unknown name throws with the column
    /// number.
    /// </summary>
    public Goal(string[] _csvData)
    {
        goalId = _csvData[(int)CSVCols.GoalID];
        if (!Enum.TryParse(_csvData[(int)CSVCols.GoalType], out goalType))
            throw new UnityException(GetParseError(_csvData, CSVCols.GoalType.ToString(), (int)CSVCols.GoalType));
        // A blank TargetAmount becomes 0, and then IsCompleted is true at once because 0 >= 0.
        ParseIntFromCSV(_csvData, CSVCols.TargetAmount, out targetAmount);

        // A blank category is skipped rather than treated as a parse error.
        if (!string.IsNullOrEmpty(_csvData[(int)CSVCols.ItemCategory]))
        {
            if (!Enum.TryParse(_csvData[(int)CSVCols.ItemCategory], out itemCategory))
                throw new UnityException(GetParseError(_csvData, CSVCols.ItemCategory.ToString(), (int)CSVCols.ItemCategory));
        }

        if (!string.IsNullOrEmpty(_csvData[(int)CSVCols.SpecificItemID]))
        {
            string specificItemID = _csvData[(int)CSVCols.SpecificItemID];
            // This needs the inventory manager's item data to be loaded before goals are built. An
            // unknown id throws.
            itemData = GameMaster.InventoryManager.GetItemDefaults(specificItemID);
            if (itemData == null)
                throw new UnityException("Could not find item with GUID '" + specificItemID + "' in the Item Database!");
        }

        ParseIntFromCSV(_csvData, CSVCols.SkipGems, out skipGems);

        // Runs last because the text, icon and substrings read targetAmount, itemData and
        // itemCategory, which are set above.
        InitialiseGoalTypeSpecificThings();
    }

    /// <summary>
    /// A blank cell gives 0 and a number such as "5" gives 5. Text such as "ten" throws with the
    /// column name and number.
    /// </summary>
    private void ParseIntFromCSV(string[] _csvData, CSVCols _csvCol, out int _targetInt)
    {
        int idx = (int)_csvCol;
        if (string.IsNullOrEmpty(_csvData[idx]))
            _targetInt = 0;
        else if (!int.TryParse(_csvData[idx], out _targetInt))
            throw new UnityException(GetParseError(_csvData, _csvCol.ToString(), idx));
    }

    private string GetParseError(string[] _csvData, string _columnName, int _colIdx)
    {
        // The column number is one-based: SkipGems has index 6 and is reported as column #7.
        return "Error in 'Goals.csv': Could not parse '" + _csvData[_colIdx] + "' into '" + _columnName + "' (column #" + (_colIdx + 1) + ")";
    }

    /// <summary>
    /// Each member's numeric value is the column index it reads, so the member order must match the
    /// column order in Goals.csv.
    /// </summary>
    internal enum CSVCols
    {
        GoalID,
        GoalCategory,
        GoalType,
        TargetAmount,
        SpecificItemID,
        ItemCategory,
        SkipGems
    }

    private string GetItemNameOrCategoryLocalised()
    {
        // Uses the specific item's display name when there is one, otherwise the localisation id
        // of the category.
        return LocManager.instance.Get(itemData != null ? itemData.DisplayName : ItemDatabase.GetItemCategorysLocID(itemCategory));
    }

    private bool ItemOrCategoryIsIndoor()
    {
        // A specific item's own placement category takes precedence. An item without placement
        // data falls back to the itemCategory field.
        if (itemData != null && itemData.PlacementData != null)
            return ItemCategoryUtils.IsIndoor(itemData.PlacementData.ItemCategory);
        else
            return ItemCategoryUtils.IsIndoor(itemCategory);
    }

    /// <summary>
    /// Holds only the id and the current amount as text.
    /// </summary>
    public Dictionary<string, string> MakeSaveData()
    {
        return new Dictionary<string, string>
        {
            { "goalId", goalId },
            { "goalProgress", CurrentAmount.ToString() }
        };
    }

    /// <summary>
    /// Applies a change to CurrentAmount. It reports the change to PlayFab, logs it, and hands the
    /// goal to GoalSystem.CompleteGoal once the target is met. Each caller checks the goal type and
    /// that the goal is not yet complete before calling this.
    /// </summary>
    private void AddProgress(int _amount)
    {
        // A negative change that would take the total below zero is dropped whole, not clamped:
        // with 2 done, a change of -3 leaves it at 2.
        if (CurrentAmount + _amount < 0)
            return;

        // Grace period after StartGoalNow: a goal started at Time.time 10.0 ignores an event at
        // 11.2 and accepts one at 11.6.
        if ((Time.time - goalStartTime) < 1.5f)
            return;

        // The total is not capped at the target: with 4 of 5 done, adding 3 gives 7.
        CurrentAmount += _amount;

        // Send event to PlayFab
        PlayFabManager.AddEvent(new PlayFabEvent_ProgressGoal(uniqueId, _amount));

        GoalSystem.logger.Log("Goal '" + goalId + "' GoalType '" + goalType + "' progressed by '" + _amount + "'. Current amount now '" + CurrentAmount + "' (Goal's target = '" + targetAmount + "')");

        // Callers skip goals that are already complete, so this runs on the call that first
        // reaches the target. ForceComplete and LoadFromSaveData set the amount without passing
        // through here.
        if (IsCompleted)
            GoalSystem.CompleteGoal(this);
    }

    /// <summary>
    /// AccessoryAny, IndoorAny and OutdoorAny act as wildcards over a group of categories. Any
    /// other value must equal the item's category exactly.
    /// </summary>
    private bool DoesItemCategoryMatch(ItemCategories _itemCategory)
    {
        switch (itemCategory)
        {
        case ItemCategories.AccessoryAny:
            return ItemCategoryUtils.IsAccessory(_itemCategory);
        case ItemCategories.IndoorAny:
            return ItemCategoryUtils.IsIndoor(_itemCategory);
        case ItemCategories.OutdoorAny:
            return ItemCategoryUtils.IsOutdoor(_itemCategory);
        default:
            return (itemCategory == _itemCategory);
        }
    }

    /// <summary>
    /// A goal with a specific item matches only that item, compared with ==. Otherwise a category
    /// of None accepts any item. Any other category reads _itemData.PlacementData, so callers must
    /// pass an item that has placement data.
    /// </summary>
    public void AddProgressIfRelevantByItem(GoalTypes _goalType, int _amount, ItemData _itemData)
    {
        if (_goalType == goalType && !IsCompleted)
        {
            bool match;
            if (itemData != null)
                match = (itemData == _itemData);
            else
                match = (itemCategory == ItemCategories.None || DoesItemCategoryMatch(_itemData.PlacementData.ItemCategory));

            if (match)
                AddProgress(_amount);
        }
    }

    /// <summary>
    /// Type-only match: the goal's item and category are not checked.
    /// </summary>
    public void AddProgressIfRelevant(GoalTypes _goalType, int _amount)
    {
        if (_goalType == goalType && !IsCompleted)
            AddProgress(_amount);
    }

    /// <summary>
    /// For values reported as an absolute total, such as a level or a score, this turns the total
    /// into a change. With 3 done, reaching 5 adds 2, while reaching 3 or lower adds nothing. The
    /// 1.5-second grace period still applies.
    /// </summary>
    public void ProgressIfRelevantTowardsFixedTarget(GoalTypes _goalType, int _targetJustReached)
    {
        if (_goalType == goalType && !IsCompleted && _targetJustReached > CurrentAmount)
        {
            // Add the difference between the current amount and the new amount
            AddProgress(_targetJustReached - CurrentAmount);
        }
    }

    /// <summary>
    /// Sets the amount directly, with no PlayFab event, no log and no CompleteGoal call.
    /// </summary>
    public void ForceComplete()
    {
        CurrentAmount = targetAmount;
    }

    /// <summary>
    /// Set during construction for most goal types. PlaceSpecificItem and EquipAccessories leave it
    /// null, so IconSprite resolves their icon on first access.
    /// </summary>
    Sprite iconSprite;
    public bool IsCompleted { get { return (CurrentAmount) >= targetAmount; } }
    /// <summary>
    /// If GetIconSprite leaves the sprite null, every read tries again.
    /// </summary>
    public Sprite IconSprite { get { if (iconSprite == null) GetIconSprite(); return iconSprite; } }

    /// <summary>
    /// Not clamped: 7 done against a target of 5 returns 1.4.
    /// </summary>
    public float GetProgress()
    {
        return (float)CurrentAmount / (float)targetAmount;
    }

    /// <summary>
    /// Throws if the saved id belongs to another goal. It overwrites the amount without triggering
    /// completion, and it is where uniqueId gets its value.
    /// </summary>
    public void LoadFromSaveData(GoalSaveData _saveData)
    {
        if (goalId != _saveData.goalId)
            throw new UnityException("GoalID '" + _saveData.goalId + "' doesn't match this Goal's ID '" + goalId + "'");

        CurrentAmount = _saveData.currentAmount;
        uniqueId = _saveData.uniqueId;
    }

    /// <summary>
    /// Text is fetched from LocManager once, here, and stored as plain strings, so it stays in the
    /// language that was active when the goal was built.
    /// </summary>
    private void InitialiseGoalTypeSpecificThings()
    {
        switch (goalType)
        {
            case GoalTypes.UnlockPlots:
                title = LocManager.instance.Get(LocIDs.Goal_UnlockPlots_Title);
                description = LocManager.instance.Get(LocIDs.Goal_UnlockPlots_Description);
                iconSprite = DataLoader.GlobalResources.goalSprite_UnlockPlots;
                break;
            case GoalTypes.IncreaseGiggleTreeLevel:
                title = LocManager.instance.Get(LocIDs.Goal_UpgradeGiggleTreeLevel_Title);
                description = LocManager.instance.Get(LocIDs.Goal_UpgradeGiggleTreeLevel_Description);
                iconSprite = DataLoader.GlobalResources.goalSprite_GiggleTree;
                break;
            case GoalTypes.IncreasePlayerLevel:
                title = LocManager.instance.Get(LocIDs.Goal_IncreasePlayerLevel_Title);
                description = LocManager.instance.Get(LocIDs.Goal_IncreasePlayerLevel_Description);
                iconSprite = DataLoader.GlobalResources.goalSprite_PlayerLevel;
                break;

            case GoalTypes.BuildingCollect:
                title = LocManager.instance.Get(LocIDs.Goal_BuildingCollect_Title);
                description = LocManager.instance.Get(LocIDs.Goal_BuildingCollect_Description);
                iconSprite = DataLoader.GlobalResources.goalSprite_BuildingCollect;
                break;
            case GoalTypes.TapItems:
                title = LocManager.instance.Get(LocIDs.Goal_TapItems_Title);
                description = LocManager.instance.Get(LocIDs.Goal_TapItems_Description);
                iconSprite = DataLoader.GlobalResources.goalSprite_Tap;
                break;
            case GoalTypes.CollectCoins:
                title = LocManager.instance.Get(LocIDs.Goal_CollectCoins_Title);
                description = LocManager.instance.Get(LocIDs.Goal_CollectCoins_Description);
                iconSprite = DataLoader.GlobalResources.goalSprite_Coin;
                break;
            case GoalTypes.CollectGems:
                title = LocManager.instance.Get(LocIDs.Goal_CollectGems_Title);
                description = LocManager.instance.Get(LocIDs.Goal_CollectGems_Description);
                iconSprite = DataLoader.GlobalResources.goalSprite_Gems;
                break;
            case GoalTypes.UpgradeHouse:
                title = LocManager.instance.Get(LocIDs.Goal_UpgradeHouse_Title);
                description = LocManager.instance.Get(LocIDs.Goal_UpgradeHouse_Description);
                iconSprite = DataLoader.GlobalResources.goalSprite_Upgrade;
                break;
            case GoalTypes.VisitorCollect:
                title = LocManager.instance.Get(LocIDs.Goal_VisitorCollect_Title);
                description = LocManager.instance.Get(LocIDs.Goal_VisitorCollect_Description);
                iconSprite = DataLoader.GlobalResources.goalSprite_General;
                break;
            case GoalTypes.SpendCoins:
                title = LocManager.instance.Get(LocIDs.Goal_SpendCoins_Title);
                description = LocManager.instance.Get(LocIDs.Goal_SpendCoins_Description);
                iconSprite = DataLoader.GlobalResources.goalSprite_StoreCoins;
                break;
            case GoalTypes.SpendGems:
                title = LocManager.instance.Get(LocIDs.Goal_SpendGems_Title);
                description = LocManager.instance.Get(LocIDs.Goal_SpendGems_Description);
                iconSprite = DataLoader.GlobalResources.goalSprite_StoreGems;
                break;
            case GoalTypes.PlaceSpecificItem:
            case GoalTypes.PlaceItemCategory:
                // Both branches use the same title and differ only in the indoor or outdoor
                // description.
                if (ItemOrCategoryIsIndoor())
                {
                    title = LocManager.instance.Get(LocIDs.Goal_Build_Title);
                    description = LocManager.instance.Get(LocIDs.Goal_Build_Indoor_Description);
                }
                else
                {
                    title = LocManager.instance.Get(LocIDs.Goal_Build_Title);
                    description = LocManager.instance.Get(LocIDs.Goal_Build_Outdoor_Description);
                }
                // PlaceSpecificItem leaves iconSprite null so that IconSprite loads the item's own
                // icon later.
                if (goalType == GoalTypes.PlaceItemCategory)
                    iconSprite = DataLoader.GlobalResources.goalSprite_Building;
                break;
            case GoalTypes.Hatch:
                title = LocManager.instance.Get(LocIDs.Goal_Hatch_Title);
                description = LocManager.instance.Get(LocIDs.Goal_Hatch_Description);
                iconSprite = DataLoader.GlobalResources.goalSprite_Characters;
                break;
            // No sprite here: GetIconSprite chooses between the item's icon and the generic equip
            // sprite.
            case GoalTypes.EquipAccessories:
                title = LocManager.instance.Get(LocIDs.Goal_EquipAccessory_Title);
                description = LocManager.instance.Get(LocIDs.Goal_EquipAccessory_Description);
                break;
            case GoalTypes.AddFriend:
                title = LocManager.instance.Get(LocIDs.Goal_AddFriend_Title);
                description = LocManager.instance.Get(LocIDs.Goal_AddFriend_Description);
                iconSprite = DataLoader.GlobalResources.goalSprite_AddFriend;
                break;
            case GoalTypes.SendSticker:
                title = LocManager.instance.Get(LocIDs.Goal_SendSticker_Title);
                description = LocManager.instance.Get(LocIDs.Goal_SendSticker_Description);
                iconSprite = DataLoader.GlobalResources.goalSprite_Sticker;
                break;
            case GoalTypes.SendGift:
                title = LocManager.instance.Get(LocIDs.Goal_SendGift_Title);
                description = LocManager.instance.Get(LocIDs.Goal_SendGift_Description);
                iconSprite = DataLoader.GlobalResources.goalSprite_Gift;
                break;
            case GoalTypes.ReceiveSticker:
                title = LocManager.instance.Get(LocIDs.Goal_ReceiveSticker_Title);
                description = LocManager.instance.Get(LocIDs.Goal_ReceiveSticker_Description);
                iconSprite = DataLoader.GlobalResources.goalSprite_Sticker;
                break;
            case GoalTypes.ReceiveGift:
                title = LocManager.instance.Get(LocIDs.Goal_ReceiveGift_Title);
                description = LocManager.instance.Get(LocIDs.Goal_ReceiveGift_Description);
                iconSprite = DataLoader.GlobalResources.goalSprite_Gift;
                break;
            case GoalTypes.AssignToHouse:
                title = LocManager.instance.Get(LocIDs.Goal_AssignToHouse_Title);
                description = LocManager.instance.Get(LocIDs.Goal_AssignToHouse_Description);
                iconSprite = DataLoader.GlobalResources.goalSprite_Assign;
                break;
            // Games:
            case GoalTypes.HatchFactorPlay:
                title = LocManager.instance.Get(LocIDs.Goal_Play_Title);
                description = LocManager.instance.Get(LocIDs.Goal_Play_TheHatchFactor_Description);
                iconSprite = DataLoader.GlobalResources.goalSprite_Game_HatchFactor;
                break;
            case GoalTypes.HatchFactorReachRound:
                title = LocManager.instance.Get(LocIDs.Goal_ReachRound_Title);
                description = LocManager.instance.Get(LocIDs.Goal_ReachRound_TheHatchFactor_Description);
                iconSprite = DataLoader.GlobalResources.goalSprite_Game_HatchFactor_Round;
                break;
            case GoalTypes.HatchFactorReachScore:
                title = LocManager.instance.Get(LocIDs.Goal_ReachScore_TheHatchFactor_Title);
                description = LocManager.instance.Get(LocIDs.Goal_ReachScore_TheHatchFactor_Description);
                iconSprite = DataLoader.GlobalResources.goalSprite_Game_HatchFactor_Score;
                break;
            case GoalTypes.FriendshipFarmPlay:
                title = LocManager.instance.Get(LocIDs.Goal_Play_Title);
                description = LocManager.instance.Get(LocIDs.Goal_Play_FriendshipFarm_Description);
                iconSprite = DataLoader.GlobalResources.goalSprite_Game_FriendshipFarm;
                break;
            case GoalTypes.FriendshipFarmReachScore:
                title = LocManager.instance.Get(LocIDs.Goal_FriendshipFarm_ReachScore_Title);
                description = LocManager.instance.Get(LocIDs.Goal_FriendshipFarm_ReachScore_Description);
                iconSprite = DataLoader.GlobalResources.goalSprite_Game_FriendshipFarm_Score;
                break;
            case GoalTypes.FriendshipFarmCollectGoldFruits:
                title = LocManager.instance.Get(LocIDs.Goal_FriendshipFarm_CollectGoldFruits_Title);
                description = LocManager.instance.Get(LocIDs.Goal_FriendshipFarm_CollectGoldFruits_Description);
                iconSprite = DataLoader.GlobalResources.goalSprite_Game_FriendshipFarm_Fruit;
                break;
            // Reached only for a GoalTypes member with no case above. It shows bracketed
            // placeholder text with the type name instead of throwing.
            default:
                Debug.LogWarning("Unhandled Goal Type '" + goalType + "' for getting LocID text strings");
                title = "[GOAL TITLE " + goalType + "]";
                description = "[GOAL DESCRIPTION " + goalType + "]";
                iconSprite = null;
                break;
        }

        // Built here for construction-time text, and rebuilt in StartGoalNow because that method
        // can change targetAmount.
        SetupLocSubstrings();
    }

    /// <summary>
    /// Index 0 holds the target amount as text and index 1 the localised item or category name,
    /// chosen the same way as in GetItemNameOrCategoryLocalised.
    /// </summary>
    private void SetupLocSubstrings()
    {
        locSubStrings = new string[]
        {
            targetAmount.ToString(),
            LocManager.instance.Get(itemData != null ? itemData.DisplayName : ItemDatabase.GetItemCategorysLocID(itemCategory)) };
    }

    /// <summary>
    /// Records the start time used by the grace period in AddProgress. For some types it also
    /// rebases the current amount on live game state, so progress made before the goal started
    /// counts.
    /// </summary>
    public void StartGoalNow()
    {
        goalStartTime = Time.time;

        switch (goalType)
        {
        // Run this when actually starting the goal so using correct values
        case GoalTypes.UnlockPlots:
            // Starts from the number of plots already unlocked.
            CurrentAmount = PlacementManagerLandscape.PlotsUnlocked;
            break;
        case GoalTypes.IncreaseGiggleTreeLevel:
            // Read only when the current environment is outdoor; otherwise CurrentAmount is left
            // as it was.
            if (GameMaster.PlacementManager != null && GameMaster.PlacementManager.CurrentEnvironmentType == EnvironmentTypes.Outdoor)
                CurrentAmount = (GameMaster.PlacementManagerLandscape.GetGiggleTreeLevel() + 1);
            // Both the level and the target are shifted by one, so tree level 2 with a CSV target
            // of 3 becomes 3 of 4. Every call adds one again, so starting the same goal twice
            // raises the target by two.
            targetAmount++;
            break;
        case GoalTypes.IncreasePlayerLevel:
            // Same shift by one as the tree level: player level 4 with a target of 6 becomes 5 of
            // 7. targetAmount is again incremented on every call.
            CurrentAmount = PlayerProfileManager.CurrentLevel + 1;
            targetAmount++;
            break;
        case GoalTypes.Hatch:
            break;
        case GoalTypes.AddFriend:
            break;
        }

        // Rebuilt because targetAmount may have just changed.
        SetupLocSubstrings();

        GoalSystem.logger.Log("Goal starting! startTime = '" + goalStartTime + "'\n'" + title + "' / '" + description + "', item = '" + locSubStrings[1] +
            "', CurrentAmount = '" + CurrentAmount + "', targetAmount = '" + targetAmount + "'");
    }

    /// <summary>
    /// Only PlaceSpecificItem and EquipAccessories are resolved here. PlaceSpecificItem builds its
    /// path from itemData, so it expects a specific item. Other types keep whatever was set during
    /// construction.
    /// </summary>
    private void GetIconSprite()
    {
        switch (goalType)
        {
            case GoalTypes.PlaceSpecificItem:
                iconSprite = ResourceManager.GetIconSprite(PlacementItem.GetIconPath(itemData), -1);
                break;
            case GoalTypes.EquipAccessories:
                if (itemData != null)
                    iconSprite = ResourceManager.GetIconSprite(itemData.ItemId, -1);
                else
                    iconSprite = DataLoader.GlobalResources.goalSprite_Equip;
                break;
        }
    }

    /// <summary>
    /// The goals screen is closed first if it is open. The type-specific navigation runs only once
    /// the FTUE is completed, so before that this only closes the screen.
    /// </summary>
    public void NavigateToRelevantPartOfGame()
    {
        if (PanelManager.Instance.IsScreenEnabled(PanelID.Goals))
            PanelManager.Instance.NavigateBack();

        if (GameMaster.FTUEManager.IsFTUECompleted)
        {
            switch (goalType)
            {
                case GoalTypes.IncreaseGiggleTreeLevel:
                    // The camera snap and the giggle-tree overlay happen only in the outdoor
                    // environment; elsewhere nothing more happens.
                    if (GameMaster.PlacementManager.CurrentEnvironmentType == EnvironmentTypes.Outdoor)
                    {
                        GameMaster.PinchZoom.StartSnappingTo(OutdoorMaster.instance.giggleTree.transform.position);
                        UIMaster.CoreLoopOverlay.Show("CoreLoop_Giggling", GameMaster.PlacementManagerLandscape.SelectGiggleTree);
                    }
                    break;
                case GoalTypes.UnlockPlots:
                    break;
                case GoalTypes.IncreasePlayerLevel:
                    PanelManager.Instance.EnableScreen(PanelID.PlayerLevel);
                    break;

                // These types have no destination and only close the goals screen.
                case GoalTypes.BuildingCollect:
                case GoalTypes.TapItems:
                case GoalTypes.CollectCoins:
                case GoalTypes.CollectGems:
                case GoalTypes.UpgradeHouse:
                case GoalTypes.VisitorCollect:
                    break;
                case GoalTypes.SpendCoins:
                    PanelManager.Instance.EnableScreen(PanelID.Store);
                    break;
                case GoalTypes.SpendGems:
                    PanelManager.Instance.EnableScreen(PanelID.Store);
                    break;
                case GoalTypes.PlaceSpecificItem:
                case GoalTypes.PlaceItemCategory:
                    // Goals for a category with no specific item always open the Decor tab.
                    UIMaster.StoreScreen.OpenOnTab(itemData != null && itemData.ItemClass == ItemTypes.Building ? UI_Store.Tabs.Buildings : UI_Store.Tabs.Decor);
                    break;
                case GoalTypes.Hatch:
                    break;
                case GoalTypes.EquipAccessories:
                    UIMaster.StoreScreen.OpenOnTab(UI_Store.Tabs.Clothes);
                    break;
                case GoalTypes.AddFriend:
                // All friend, sticker and gift goals lead to the same social menu.
                case GoalTypes.SendSticker:
                case GoalTypes.SendGift:
                case GoalTypes.ReceiveSticker:
                case GoalTypes.ReceiveGift:
                    UIMaster.MainMenu.GoToSocial();
                    break;
                case GoalTypes.AssignToHouse:
                    UIMaster.InvSelection.OpenOnTab(UI_InvSelection.Tabs.Hatchimals);
                    break;
                // Games:
                case GoalTypes.HatchFactorPlay:
                case GoalTypes.HatchFactorReachRound:
                case GoalTypes.HatchFactorReachScore:
                case GoalTypes.FriendshipFarmPlay:
                case GoalTypes.FriendshipFarmReachScore:
                case GoalTypes.FriendshipFarmCollectGoldFruits:
                    PanelManager.Instance.EnableScreen(PanelID.MiniGameSelect);
                    break;
            }
        }
    }
}

/// <summary>
/// One story chapter: its dependency on another chapter, level gate, rewards, text and NPC, parsed
/// from a GoalStories.csv row, plus the goals it groups.
/// </summary>
public class GoalChapter
{
    public string storyId;
    public int chapter;
    /// <summary>
    /// Stays null, with dependsOnChapter at 0, when the DependsOn column is blank.
    /// </summary>
    public string dependsOnId;
    public int dependsOnChapter;
    public int playerLevelRequired = 1;
    public int rewardCoins;
    public int rewardGems;
    public int rewardXP;
    public NPCs npc;
    private CharacterArt characterArt;
    public string title = string.Empty;
    public string intro = string.Empty;
    public string outro = string.Empty;
    public List<Goal> goals = new List<Goal>();
    /// <summary>
    /// Not set anywhere in this class.
    /// </summary>
    public bool beenViewedByPlayer;

    /// <summary>
    /// Column values are read by CSVCols index. Broken number or DependsOn cells throw, while
    /// unknown text ids, an unknown NPC name or missing goals only log a warning.
    /// </summary>
    public GoalChapter(string[] _csvData)
    {
        storyId = _csvData[(int)CSVCols.StoryID];
        ParseIntFromCSV(_csvData, CSVCols.Chapter, out chapter);

        string dependsOnString = _csvData[(int)CSVCols.DependsOn];
        if (!string.IsNullOrEmpty(dependsOnString))
        {
            // "StoryA,3" gives id "StoryA" and chapter 3. "StoryA" alone or "A,1,2" throws because
            // the split does not give exactly two parts.
            string[] dependsOnSplit = dependsOnString.Split(',');
            if (dependsOnSplit.Length != 2)
                throw new UnityException("Invalid 'DependsOn' format '" + dependsOnString + "', should be comma separated 'StoryID,Chapter'.");

            dependsOnId = dependsOnSplit[0];

            if (!Int32.TryParse(dependsOnSplit[1], out dependsOnChapter))
                throw new UnityException("Invalid 'DependsOn' format '" + dependsOnString + "', could not parse chapter into a number.");
        }

        // A blank cell gives 0, which replaces the field's default of 1.
        ParseIntFromCSV(_csvData, CSVCols.PlayerLevelRequired, out playerLevelRequired);
        ParseIntFromCSV(_csvData, CSVCols.RewardCoins, out rewardCoins);
        ParseIntFromCSV(_csvData, CSVCols.RewardGems, out rewardGems);
        ParseIntFromCSV(_csvData, CSVCols.RewardXP, out rewardXP);

        LocIDs tempLocID;
        // The text cells hold LocIDs member names. An unknown name is logged and shown as the raw
        // cell in brackets, such as "[Foo]", instead of throwing.
        if (Enum.TryParse(_csvData[(int)CSVCols.TitleText], out tempLocID))
            title = LocManager.instance.Get(tempLocID);
        else
        {
            Debug.LogWarning(GetParseError(_csvData, CSVCols.TitleText.ToString(), (int)CSVCols.TitleText));
            title = "[" + _csvData[(int)CSVCols.TitleText] + "]";
        }

        if (Enum.TryParse(_csvData[(int)CSVCols.IntroText], out tempLocID))
            intro = LocManager.instance.Get(tempLocID);
        else
        {
            Debug.LogWarning(GetParseError(_csvData, CSVCols.IntroText.ToString(), (int)CSVCols.IntroText));
            intro = "[" + _csvData[(int)CSVCols.IntroText] + "]";
        }


        if (Enum.TryParse(_csvData[(int)CSVCols.OutroText], out tempLocID))
            outro = LocManager.instance.Get(tempLocID);
        else
        {
            Debug.LogWarning(GetParseError(_csvData, CSVCols.OutroText.ToString(), (int)CSVCols.OutroText));
            outro = "[" + _csvData[(int)CSVCols.OutroText] + "]";
        }

        // Only a warning: npc keeps the enum's default value, which then feeds GetCharacterArt and
        // IconSprite.
        if (!Enum.TryParse(_csvData[(int)CSVCols.NPC], out npc))
            Debug.LogWarning(GetParseError(_csvData, CSVCols.NPC.ToString(), (int)CSVCols.NPC));

        string goalLog = string.Empty;

        // Find goals
        string goalsData = _csvData[(int)CSVCols.Goals];
        // Spaces are removed before splitting, so "g1, g2" becomes the ids "g1" and "g2".
        goalsData = goalsData.Replace(" ", string.Empty);
        string[] goalsDataSplit = goalsData.Split(',');
        for (int i = 0; i < goalsDataSplit.Length; i++)
        {
            Goal tmp = GoalSystem.FindGoal(goalsDataSplit[i]);
            // Ids that cannot be found are only logged, and the chapter keeps the goals that were
            // found. As a result the constructor adds no null entries.
            if (tmp != null)
            {
                goals.Add(tmp);
                goalLog += "\n" + tmp.title + ": " + tmp.description;
            }
            else
                goalLog += "\nERROR: Could not create goal named '" + goalsDataSplit[i] + "'";
        }

        GoalSystem.logger.Log("GoalChapter story '" + storyId + "', chapter '" + chapter + "', created with '" + goals.Count + "' goals:" + goalLog);
    }

    private void ParseIntFromCSV(string[] _csvData, CSVCols _csvCol, out int _targetInt)
    {
        int idx = (int)_csvCol;
        if (string.IsNullOrEmpty(_csvData[idx]))
            _targetInt = 0;
        else if (!int.TryParse(_csvData[idx], out _targetInt))
            throw new UnityException(GetParseError(_csvData, _csvCol.ToString(), idx));
    }

    /// <summary>
    /// Same rules as Goal's version, but the message names GoalStories.csv.
    /// </summary>
    private string GetParseError(string[] _csvData, string _columnName, int _colIdx)
    {
        return "Error in 'GoalStories.csv': Could not parse '" + _csvData[_colIdx] + "' into '" + _columnName + "' (column #" + (_colIdx + 1) + ")";
    }

    /// <summary>
    /// Member order is the column order of GoalStories.csv, and each value is the index read.
    /// </summary>
    private enum CSVCols
    {
        StoryID,
        Chapter,
        DependsOn,
        PlayerLevelRequired,
        RewardCoins,
        RewardGems,
        RewardXP,
        TitleText,
        IntroText,
        OutroText,
        NPC,
        Goals
    }

    /// <summary>
    /// Loaded on first use from a path built from the NPC name, then cached.
    /// </summary>
    public CharacterArt GetCharacterArt()
    {
        if (characterArt == null)
            characterArt = ResourceManager.GetCharacterArt("Inventory/Season0/Characters/CH_" + npc.ToString() + "_S0", true);
        return characterArt;
    }

    Sprite characterSprite;
    /// <summary>
    /// The NPC sprite is looked up once and cached; a null result is looked up again on the next
    /// read.
    /// </summary>
    public Sprite IconSprite { get { if (characterSprite == null) characterSprite = DataLoader.GlobalResources.GetNPCSprite(npc); return characterSprite; } }

    /// <summary>
    /// Either label may be null and is then skipped. The description label receives the intro text.
    /// </summary>
    public void PopulateLocLabels(UILocLabelBase _titleLabel, UILocLabelBase _descriptionLabel)
    {
        if (_titleLabel)
            _titleLabel.SetTextDirectly(title);

        if (_descriptionLabel)
            _descriptionLabel.SetTextDirectly(intro);
    }

    public void AddProgressIfRelevantByItem(Goal.GoalTypes _goalType, int _amount, ItemData _itemData)
    {
        // Passed to every goal; each goal does its own type, completion and item checks.
        for (int i = 0; i < goals.Count; i++)
            goals[i].AddProgressIfRelevantByItem(_goalType, _amount, _itemData);
    }

    public void AddProgressIfRelevant(Goal.GoalTypes _goalType, int _amount)
    {
        for (int i = 0; i < goals.Count; i++)
        {
            if (goals[i] != null)
                goals[i].AddProgressIfRelevant(_goalType, _amount);
        }
    }

    public void ProgressIfRelevantTowardsFixedTarget(Goal.GoalTypes _goalType, int _targetJustReached)
    {
        for (int i = 0; i < goals.Count; i++)
        {
            if (goals[i] != null)
                goals[i].ProgressIfRelevantTowardsFixedTarget(_goalType, _targetJustReached);
        }
    }

    /// <summary>
    /// An empty chapter counts as complete, and a null entry counts as incomplete.
    /// </summary>
    public bool IsCompleted()
    {
        for (int i = 0; i < goals.Count; i++)
        {
            if (goals[i] == null || !goals[i].IsCompleted)
                return false;
        }
        return true;
    }

    public int GetNumGoalsCompleted()
    {
        int completedCount = 0;
        for (int i = 0; i < goals.Count; i++)
        {
            if (goals[i] != null && goals[i].IsCompleted)
                completedCount++;
        }
        return completedCount;
    }

    /// <summary>
    /// Each saved entry is matched by goalId, using the first goal with that id. Entries with no
    /// matching goal are logged and skipped, and goals with no saved entry keep their current
    /// progress.
    /// </summary>
    public void UpdateGoalsFromSaveData(List<GoalSaveData> _goalSaveData)
    {
        for (int i = 0; i < _goalSaveData.Count; i++)
        {
            GoalSaveData saveData = _goalSaveData[i];
            Goal matchingGoal = goals.Find(x => x.goalId == saveData.goalId);
            if (matchingGoal != null)
                matchingGoal.LoadFromSaveData(saveData);
            else
                Debug.LogWarning("Could not find Goal '" + saveData.goalId + "' in Chapter '" + storyId + "'/" + chapter + "s list of Goals");
        }
    }

    /// <summary>
    /// Calls StartGoalNow on each goal, so calling this again re-runs the rebasing and the target
    /// increments for the level goals.
    /// </summary>
    public void StartAllGoals()
    {
        for (int i = 0; i < goals.Count; i++)
            goals[i].StartGoalNow();
    }
}
