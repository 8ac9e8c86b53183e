/*
 * Defines game event objects and the data shapes of PlayFab results. Each PlayFabEvent subclass
 * constructor first runs the base parameterless constructor, which stamps a server-time timestamp
 * and a fresh GUID. It then sets its own event type and builds a string-keyed payload. That
 * payload goes with the optional caller dictionary through HatchiUtils.MergeDictionaries, and the
 * returned dictionary is kept. Enum arguments are stored as their integer values and positions as
 * Newtonsoft JSON text. Executed and Revert are virtual hooks that take additional data; the
 * remaining classes are serializable containers, with RemoveGift as their only logic.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using Newtonsoft.Json;

/********************************************
PlayFab Event & Result Classes
********************************************/

// Result Receieved from After Attempting to Write an Event to PlayFab
[System.Serializable]
public class PlayFabEventResult
{
    public string eventId;
    public bool success;

    public Dictionary<string, string> additionalData;
}

/// <summary>
/// Base event with a type tag, a string-to-string payload, a creation timestamp and an id.
/// Subclasses differ only in the tag, the payload keys they write and optional overrides of
/// Executed or Revert.
/// </summary>
[System.Serializable]
public class PlayFabEvent
{
    public PlayFabEventTypes eventType;
    public Dictionary<string, string> data;
    /// <summary>
    /// Holds PlayFabManager.ServerNowMiliseconds as decimal text, taken when the object is
    /// constructed, not when it is sent.
    /// </summary>
    public string timeStamp;
    /// <summary>
    /// A new GUID string for every instance, so two events built with identical arguments still get
    /// different ids.
    /// </summary>
    public string eventId;

    /// <summary>
    /// C# runs this constructor implicitly before every subclass constructor body, because none of
    /// them name a base constructor. The timestamp and id are therefore set first, and the subclass
    /// then overwrites eventType and data.
    /// </summary>
    public PlayFabEvent()
    {
        eventType = PlayFabEventTypes.None;
        data = null;
        timeStamp = PlayFabManager.ServerNowMiliseconds.ToString();
        eventId = System.Guid.NewGuid().ToString();
    }

    /// <summary>
    /// Keeps a reference to the caller's dictionary rather than a copy, so later edits to that
    /// dictionary show up in this event's data.
    /// </summary>
    public PlayFabEvent(Dictionary<string, string> _eventData)
    {
        eventType = PlayFabEventTypes.None;
        data = _eventData;
        timeStamp = PlayFabManager.ServerNowMiliseconds.ToString();
        eventId = System.Guid.NewGuid().ToString();
    }

    /// <summary>
    /// Virtual hook that receives additional data; PlayFabEvent_FTUEBookmarkComplete overrides it
    /// and calls this base version before its own work.
    /// </summary>
    public virtual void Executed(Dictionary<string, string> _additionalData)
    {
        if (_additionalData != null && _additionalData.ContainsKey("goalsAdded"))
        {
        }
    }

    /// <summary>
    /// Does nothing by default; in this file only PlayFabEvent_ModifyCurrency overrides it.
    /// </summary>
    public virtual void Revert(Dictionary<string, string> _additionalData) { }

    /// <summary>
    /// Serializes the whole object, including eventType, data, timeStamp and eventId, with
    /// Newtonsoft and returns the string's character count, not a byte count.
    /// </summary>
    public int JSONSize()
    {
        string serialized = JsonConvert.SerializeObject(this);
        return serialized.Length;
    }
}

/// <summary>
/// Outdoor placement uses a grid cell and a landscape id, where the indoor variant uses a free
/// Vector3.
/// </summary>
[System.Serializable]
public class PlayFabEvent_PlaceItemOutdoors : PlayFabEvent
{
    public PlayFabEvent_PlaceItemOutdoors(int _worldInstanceID, string _itemId, Vector2Int _position, int _landscapeId, Dictionary<string, string> _customData = null)
    {
        // Both placement classes share the PlaceItem type, so only their payload keys tell them
        // apart.
        eventType = PlayFabEventTypes.PlaceItem;
        // The Vector2Int is turned into a Vector3 by HatchiConvert.ToVector3 before serialization,
        // so "d" holds the same JSON shape as in the indoor events; "c" carries the landscape id
        // only here.
        data = new Dictionary<string, string>()
        {
            { "b", _itemId },
            { "c", _landscapeId.ToString() },
            { "worldInstanceId", _worldInstanceID.ToString() },
            { "d", JsonConvert.SerializeObject(HatchiConvert.ToVector3(_position)) }
        };

        // The merged result replaces data, so any key the merge produces is what gets serialized.
        data = HatchiUtils.MergeDictionaries(data, _customData);
    }
}

[System.Serializable]
public class PlayFabEvent_PlaceItemIndoors : PlayFabEvent
{
    /// <summary>
    /// Writes "worldInstanceId", "b" and "d", but no "c", because an indoor position needs no
    /// landscape.
    /// </summary>
    public PlayFabEvent_PlaceItemIndoors(int _worldInstanceID, string _itemId, Vector3 _position, Dictionary<string, string> _customData = null)
    {
        eventType = PlayFabEventTypes.PlaceItem;
        data = new Dictionary<string, string>()
        {
            { "worldInstanceId", _worldInstanceID.ToString() },
            { "b", _itemId },
            { "d", JsonConvert.SerializeObject(_position) },
        };

        data = HatchiUtils.MergeDictionaries(data, _customData);
    }
}

[System.Serializable]
public class PlayFabEvent_MoveItemIndoors : PlayFabEvent
{
    /// <summary>
    /// Unlike the place events, the move payload has no "b" item key; any item identity must arrive
    /// through _customData.
    /// </summary>
    public PlayFabEvent_MoveItemIndoors(int _worldInstanceID, Vector3 _position, Dictionary<string, string> _customData = null)
    {
        eventType = PlayFabEventTypes.MoveItem;
        data = new Dictionary<string, string>()
        {
            { "worldInstanceId", _worldInstanceID.ToString() },
            { "d", JsonConvert.SerializeObject(_position) }
        };

        data = HatchiUtils.MergeDictionaries(data, _customData);
    }
}

[System.Serializable]
public class PlayFabEvent_MoveItemOutdoors : PlayFabEvent
{
    /// <summary>
    /// Same as the indoor move but adds "c" and converts the grid position to a Vector3 first.
    /// </summary>
    public PlayFabEvent_MoveItemOutdoors(int _worldInstanceID, Vector2Int _position, int _landscapeId, Dictionary<string, string> _customData = null)
    {
        eventType = PlayFabEventTypes.MoveItem;
        data = new Dictionary<string, string>()
        {
            { "worldInstanceId", _worldInstanceID.ToString() },
            { "d", JsonConvert.SerializeObject(HatchiConvert.ToVector3(_position)) },
            { "c", _landscapeId.ToString() }
        };

        data = HatchiUtils.MergeDictionaries(data, _customData);
    }
}

[System.Serializable]
public class PlayFabEvent_RemoveItem : PlayFabEvent
{
    /// <summary>
    /// The only key written here is "worldInstanceId"; everything else comes from _customData.
    /// </summary>
    public PlayFabEvent_RemoveItem(int _worldInstanceID, Dictionary<string, string> _customData = null)
    {
        eventType = PlayFabEventTypes.RemoveItem;
        data = new Dictionary<string, string>()
        {
            { "worldInstanceId", _worldInstanceID.ToString() }
        };

        data = HatchiUtils.MergeDictionaries(data, _customData);
    }
}

[System.Serializable]
public class PlayFabEvent_ModifyCurrency : PlayFabEvent
{
    /// <summary>
    /// _modifyAmount is signed, and Revert relies on that by applying its negation. The currency
    /// goes in as its code text and the reason as its integer value, so reordering the reason enum
    /// changes the stored payload.
    /// </summary>
    public PlayFabEvent_ModifyCurrency(int _modifyAmount, Currency _currencyCode, CurrencyManager.CurrencyModifyReasons _reason, Dictionary<string, string> _customData = null)
    {
        eventType = PlayFabEventTypes.ModifyCurrency;
        data = new Dictionary<string, string>()
        {
            { "amount", _modifyAmount.ToString() },
            { "type", CurrencyManager.CurrencyTypeToCode(_currencyCode) },
            { "reason", ((int)_reason).ToString() }
        };

        data = HatchiUtils.MergeDictionaries(data, _customData);
    }

    /// <summary>
    /// Undoes the change by re-reading the payload. For example, "amount" = "50" and a coin code
    /// lead to CurrencyManager.AddItem(coins, RevertEvent, -50, null). If "amount" or "type" is
    /// missing, a KeyNotFoundException is thrown; if "amount" is not an integer, a FormatException
    /// is thrown.
    /// </summary>
    public override void Revert(Dictionary<string, string> _additionalData)
    {
        base.Revert(_additionalData);

        int modifyAmount = int.Parse(data["amount"]);
        Currency currencyCode = CurrencyManager.CurrencyCodeToType(data["type"]);

        // The reason passed is RevertEvent, not the original reason.
        CurrencyManager.AddItem(currencyCode, CurrencyManager.CurrencyModifyReasons.RevertEvent, -modifyAmount, null);
    }
}

[System.Serializable]
public class PlayFabEvent_CollectMoneyGenerator : PlayFabEvent
{
    /// <summary>
    /// The generator kind is stored as the integer value of GenerateCurrencyTypes.
    /// </summary>
    public PlayFabEvent_CollectMoneyGenerator(string _instanceId, GenerateCurrencyTypes _genType, Dictionary<string, string> _customData = null)
    {
        eventType = PlayFabEventTypes.CollectBuildingCurrency;
        data = new Dictionary<string, string>()
        {
            { "instanceId", _instanceId },
            { "moneyGenType", ((int)_genType).ToString() }
        };

        data = HatchiUtils.MergeDictionaries(data, _customData);
    }
}

[System.Serializable]
public class PlayFabEvent_UpgradeItemStarted : PlayFabEvent
{
    /// <summary>
    /// The currency goes in under "currencyCode", while PlayFabEvent_ModifyCurrency uses "type" for
    /// the same conversion.
    /// </summary>
    public PlayFabEvent_UpgradeItemStarted(string _instanceID, Currency _currencyType, UpgradeTypes _upgradeType, Dictionary<string, string> _customData = null)
    {
        eventType = PlayFabEventTypes.UpgradeBuildingStarted;
        data = new Dictionary<string, string>()
        {
            { "upgradeType", ((int)_upgradeType).ToString() },
            { "instanceId", _instanceID },
            { "currencyCode", CurrencyManager.CurrencyTypeToCode(_currencyType) }
        };

        data = HatchiUtils.MergeDictionaries(data, _customData);
    }
}

[System.Serializable]
public class PlayFabEvent_UpgradeItemComplete : PlayFabEvent
{
    /// <summary>
    /// Carries the same "upgradeType" and "instanceId" keys as the start event, without a currency.
    /// </summary>
    public PlayFabEvent_UpgradeItemComplete(string _instanceId, UpgradeTypes _upgradeType, Dictionary<string, string> _customData = null)
    {
        eventType = PlayFabEventTypes.UpgradeBuildingComplete;
        data = new Dictionary<string, string>()
        {
            { "upgradeType", ((int)_upgradeType).ToString() },
            { "instanceId", _instanceId }
        };

        data = HatchiUtils.MergeDictionaries(data, _customData);
    }
}

[System.Serializable]
public class PlayFabEvent_CustomSave : PlayFabEvent
{
    /// <summary>
    /// _customSave is stored unchanged under "f".
    /// </summary>
    public PlayFabEvent_CustomSave(int _worldInstanceID, string _customSave, Dictionary<string, string> _customData = null)
    {
        eventType = PlayFabEventTypes.CustomSave;
        data = new Dictionary<string, string>()
        {
            { "f", _customSave },
            { "worldInstanceId", _worldInstanceID.ToString() }
        };

        data = HatchiUtils.MergeDictionaries(data, _customData);
    }
}

[System.Serializable]
public class PlayFabEvent_HatchimalPlacedInHouse : PlayFabEvent
{
    /// <summary>
    /// The house id is written under the "worldInstanceId" key, the same key the item events use
    /// for their world.
    /// </summary>
    public PlayFabEvent_HatchimalPlacedInHouse(int _houseID, string _hatchimalItemID, Dictionary<string, string> _customData = null)
    {
        eventType = PlayFabEventTypes.HatchimalPlacedInHouse;
        data = new Dictionary<string, string>()
        {
            { "b", _hatchimalItemID },
            { "worldInstanceId", _houseID.ToString() }
        };

        data = HatchiUtils.MergeDictionaries(data, _customData);
    }
}

[System.Serializable]
public class PlayFabEvent_ModifyXP : PlayFabEvent
{
    /// <summary>
    /// The reason is stored under the key "_reason", unlike "reason" in
    /// PlayFabEvent_ModifyCurrency.
    /// </summary>
    public PlayFabEvent_ModifyXP(int _xp, CurrencyManager.CurrencyModifyReasons _reason, Dictionary<string, string> _customData = null)
    {
        eventType = PlayFabEventTypes.ModifyXP;
        data = new Dictionary<string, string>()
        {
            { "amount", _xp.ToString() },
            { "_reason", ((int)_reason).ToString() }
        };

        data = HatchiUtils.MergeDictionaries(data, _customData);
    }
}

[System.Serializable]
public class PlayFabEvent_PlotUnlocked : PlayFabEvent
{
    public PlayFabEvent_PlotUnlocked(Dictionary<string, string> _customData = null)
    {
        eventType = PlayFabEventTypes.PlotUnlocked;
        // Starts empty, so the payload is whatever the merge with _customData returns.
        data = new Dictionary<string, string>();
        data = HatchiUtils.MergeDictionaries(data, _customData);
    }
}

[System.Serializable]
public class PlayFabEvent_ProgressAchievement : PlayFabEvent
{
    /// <summary>
    /// The achievement enum is stored as its integer, and the progress float is stored through
    /// float.ToString().
    /// </summary>
    public PlayFabEvent_ProgressAchievement(AchievementTypes _type, float _progress, Dictionary<string, string> _customData = null)
    {
        eventType = PlayFabEventTypes.ProgressAchievement;
        data = new Dictionary<string, string>()
        {
            { "achievement", ((int)_type).ToString() },
            { "progress", _progress.ToString() }
        };
        data = HatchiUtils.MergeDictionaries(data, _customData);
    }
}

[System.Serializable]
public class PlayFabEvent_AccessoryPlacedOrRemoved : PlayFabEvent
{
    /// <summary>
    /// bool.ToString() stores "True" or "False" under "placed", so one event type covers both
    /// placing and removing.
    /// </summary>
    public PlayFabEvent_AccessoryPlacedOrRemoved(string _itemID, string _hatchimalID, bool _placed, Dictionary<string, string> _customData = null)
    {
        eventType = PlayFabEventTypes.AccessoryPlacedOrRemoved;
        data = new Dictionary<string, string>()
        {
            { "itemId", _itemID },
            { "hatchiId", _hatchimalID },
            { "placed", _placed.ToString() }
        };
        data = HatchiUtils.MergeDictionaries(data, _customData);
    }
}

[System.Serializable]
public class PlayFabEvent_FTUEBookmarkComplete : PlayFabEvent
{
    public PlayFabEvent_FTUEBookmarkComplete(string _bookmark, Dictionary<string, string> _customData = null)
    {
        // Its type is ProgressFTUE, although the class name speaks of a bookmark.
        eventType = PlayFabEventTypes.ProgressFTUE;
        data = new Dictionary<string, string>()
        {
            { "bookmark", _bookmark },
        };
        data = HatchiUtils.MergeDictionaries(data, _customData);
    }

    /// <summary>
    /// Runs the base hook first, then forwards the same _additionalData dictionary to the
    /// FTUE_Screen Swrve event through GameMaster.SwrveManager.
    /// </summary>
    public override void Executed(Dictionary<string, string> _additionalData)
    {
        base.Executed(_additionalData);

        GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.FTUE_Screen, _additionalData);
    }
}

[System.Serializable]
public class PlayFabEvent_ProgressGoal : PlayFabEvent
{
    /// <summary>
    /// _progress is an int here, while PlayFabEvent_ProgressAchievement takes a float.
    /// </summary>
    public PlayFabEvent_ProgressGoal(string _goalID, int _progress, Dictionary<string, string> _customData = null)
    {
        eventType = PlayFabEventTypes.ProgressGoal;
        data = new Dictionary<string, string>()
        {
            { "goalId", _goalID },
            { "progress", _progress.ToString() }
        };
        data = HatchiUtils.MergeDictionaries(data, _customData);
    }
}

/********************************************
Additional PlayFab Result Classes
These are used by client result events to
return product objects
********************************************/
[System.Serializable]
public class AddStickerToWallResult
{
    /// <summary>
    /// Pairs the wall entry that was added with the receipt for sending it.
    /// </summary>
    public PlayerWallInfo stickerAdded;
    public StickerReceipt receipt;
}

[System.Serializable]
public class RetrieveInventoryResult
{
    public GetCharacterInventoryResult inventory;
    /// <summary>
    /// Maps a string key to an integer count, kept alongside the raw inventory result.
    /// </summary>
    public Dictionary<string, int> itemCounts;
}

[System.Serializable]
public class RetrieveCurrencyResult
{
    public int coins;
    public int gems;
}

[System.Serializable]
public class RetrieveSaveDataResult
{
    public string allItems;
    public string instanceData;
    public string upgradesAndMoney;
}

[System.Serializable]
public class RetrievePlayerLevelResult
{
    public int xp;
    public int level;
}

[System.Serializable]
public class RetrieveWorldPacketResult
{
    /// <summary>
    /// Groups catalog, currency, inventory, level and CSV results so they can arrive as one
    /// response.
    /// </summary>
    public List<CatalogItem> catalog;
    public RetrieveCurrencyResult currencyData;
    public RetrieveInventoryResult inventoryData;
    public RetrievePlayerLevelResult playerLevel;
    public RetrieveAllCSVResult csvs;
}

public class RetrieveAllCSVResult
{
    /// <summary>
    /// Carries the CSV content as a single string.
    /// </summary>
    public string levelCSV;
}

/********************************************
Additional PlayFab Helper Data
********************************************/
[System.Serializable]
public class PlayFabFriendsListResult
{
    public List<FriendInfo> friends;
    public List<PlayFabManager.PlayFabFriendDetails> pending;
}

[System.Serializable]
public class FavoriteHatchimalData
{
    public string hatchimalInstanceId;
    public string hatchimalId;
    /// <summary>
    /// Maps each clothing slot to a string item value.
    /// </summary>
    public Dictionary<ClothingTypes, string> clothing;
}

public class PlayerWallInfo
{
    /// <summary>
    /// One sticker entry on a profile wall, with the sender's display name and player id.
    /// </summary>
    public StickerTypes sticker;
    public string displayName;
    public string playerId;
}

[System.Serializable]
public class ProfilePlayerData
{
    /// <summary>
    /// Profile data shown for a player, holding gifts received, receipts for gifts and stickers
    /// sent, and VIP status.
    /// </summary>
    public FavoriteHatchimalData favoriteHatchimalData;
    public ThemeTypes favoriteTheme;

    public List<PlayerWallInfo> wall;
    public List<GiftResult> gifts;
    public List<MessageReceipt> sentGifts;
    public List<StickerReceipt> sentStickers;
    public VIPStatus vipStatus;
}

/********************************************
PlayFab GetProfileDetails Result
********************************************/
[System.Serializable]
public class GetProfileDetailsResult
{
    public ProfilePlayerData playerData;
    public PlayerProfileModel profile;
    public PlayFabFriendsListResult friends;

    /// <summary>
    /// Scans gifts in order and removes only the first one whose msgId matches, then stops. For
    /// gifts with ids [4, 7, 7], RemoveGift(7) leaves [4, 7]; an unmatched id changes nothing.
    /// playerData and gifts must be non-null, or a NullReferenceException is thrown.
    /// </summary>
    public void RemoveGift(int _giftID)
    {
        for (int i = 0; i < playerData.gifts.Count; i++)
        {
            if (playerData.gifts[i].msgId == _giftID)
            {
                playerData.gifts.RemoveAt(i);
                break;
            }
        }
    }

    public void AddFriend(FriendInfo _info)
    {
    }
}

/********************************************
PlayFab RedeemCode Result
********************************************/
[System.Serializable]
public class RedeemCodeResult
{
    public int result;
    /// <summary>
    /// Both codes start as empty strings rather than null, so they stay empty when a deserializer
    /// leaves them unset.
    /// </summary>
    public string code = string.Empty;
    public string friendCode = string.Empty;
    public RewardCollection rewards;
    public bool becameVIP;
}

/********************************************
PlayFab RedeemFriendCode Result
********************************************/
[System.Serializable]
public class RedeemFriendResult
{
    public int result;
    public string friendId;
    public string friendName;
}

/********************************************
PlayFab Reward Requests
********************************************/
[System.Serializable]
public class RewardRequest
{
    /// <summary>
    /// xp, coins and gems are amounts; items starts as an empty list, so it can be appended to
    /// without a null check.
    /// </summary>
    public int xp;
    public int coins;
    public int gems;
    public string description;
    public RewardIcons icon;
    public List<string> items = new List<string>();
}

/********************************************
PlayFab RollMinigameReward Result
********************************************/
[System.Serializable]
public class RollMinigameRewardResult
{
    /// <summary>
    /// Returns the rewards together with the player's starting XP and level and the XP earned.
    /// </summary>
    public RewardCollection rewards;
    public int startingXP;
    public int startingLevel;
    public int xpEarned;
}

/********************************************
PlayFab Attempt2Hatch Result
********************************************/
[System.Serializable]
public class AttemptHatchResult
{
    public RewardCollection rewards;
    public bool success;
}

[System.Serializable]
public class HatchiPurchaseItemResult
{
    /// <summary>
    /// The purchased item instance, its cost, the quantity bought and an optional bundle reward.
    /// </summary>
    public ItemInstance item;
    public int purchaseCost;
    public int amountPurchased;
    public RewardResult bundleReward;
}
/********************************************
PlayFab PlotUnlock Result
********************************************/
[System.Serializable]
public class PlotUnlockResult
{
}

/********************************************
PlayFab PullInitialData Result
********************************************/
[System.Serializable]
public class PullInitialDataResult
{
    /// <summary>
    /// A long, as millisecond-style timestamps exceed int range.
    /// </summary>
    public long serverTime;
    public List<CatalogItem> catalog;
    public GetPlayerCombinedInfoResultPayload combinedInfo;
}

/********************************************
PlayFab CheckInitialVersion
********************************************/
[System.Serializable]
public class CheckInitialVersion
{
    /// <summary>
    /// Nullable, so a response without a version can be told apart from version 0.
    /// </summary>
    public int? version;
    public bool isVersionSupported;
    public bool isMaintenenceInProgress;
}

/********************************************
PlayFab CheckForAchievementComplete Result
********************************************/
[System.Serializable]
public class CollectAchievementResult
{
    public RewardCollection rewards;
}

/********************************************
PlayFab MarkChapterComplete Result
********************************************/
[System.Serializable]
public class MarkFTUEChapterCompleteResult
{
    public string bookmark;
}

/********************************************
Playfab ProcessEvents Result
********************************************/
[System.Serializable]
public class ProcessEventsResult
{
    /// <summary>
    /// One entry per processed event, as an array rather than a list.
    /// </summary>
    public PlayFabEventResult[] results;
}

/********************************************
Results with no additional data
********************************************/
[System.Serializable]
public class EmptyPlayFabResult
{
    /// <summary>
    /// Used where a call reports only whether it succeeded.
    /// </summary>
    public bool success;
}

/********************************************
ClaimChapter Result
********************************************/
[System.Serializable]
public class ClaimChapterResult
{
    public string storyId; // Can be a combo of 'story-chapter-question'
    public int chapter;
    public bool success;
    public RewardCollection rewards;
    public List<ChapterSaveData> newChapters;
}

/********************************************
RefreshChapterGoal Result
********************************************/
[System.Serializable]
public class RefreshGoalDataResult
{
    public List<ChapterSaveData> newChapters;
}

/********************************************
SetFavoriteHatchimal Result
********************************************/
[System.Serializable]
public class SetFavoriteHatchimalResult
{
}

/********************************************
SetFavoriteTheme Result
********************************************/
[System.Serializable]
public class SetFavoriteThemeResult
{
}

// Houses the Information Required to Open A Gift From Players
[System.Serializable]
public class GiftResult
{
    /// <summary>
    /// Matched against msgId in RemoveGift to drop a gift once it is handled.
    /// </summary>
    public int msgId;
    public string sender;
    public string senderName;
    public RewardRequest reward;
}

// Receipt of a Gift Sent to another Player
[System.Serializable]
public class MessageReceipt
{
    public int msgId;
    public string reciever;
    /// <summary>
    /// A long timestamp, like the other receipt's timeCreated.
    /// </summary>
    public long timeCreated;
}

// Receipt of a Sticker Sent to another Player
[System.Serializable]
public class StickerReceipt
{
    public string reciever;
    public long timeCreated;
}

// Houses the Information Opened A Gift From Players
[System.Serializable]
public class OpenGiftResult
{
    public int msgId;
    public RewardCollection rewards;
}

// Houses the Information Required to Send a Gift to another Players
[System.Serializable]
public class SendGiftResult
{
    public MessageReceipt receipt;
}

/********************************************
ClaimDailyReward Result
********************************************/
[System.Serializable]
public class ClaimDailyRewardResult
{
    public RewardCollection rewards;
}

/********************************************
Debug_RewardNextDailyReward Result
********************************************/
[System.Serializable]
public class Debug_RewardNextDailyRewardResult
{
    public DailyLoginSaveData loginData;
}

/********************************************
SellItem Result
********************************************/
[System.Serializable]
public class SellItemResult
{
    // Always
    public string instanceId;
    public int amount;
    public int profit;

    // Optional
    public string virtualCurrency;
}

/********************************************
ValidatePurchase Result
********************************************/
[System.Serializable]
public class ValidatePurchaseResult
{
    // Return nothing really, don't need extra data
}

[System.Serializable]
public class HatchiConsumeItemResult
{
	/// <summary>
	/// Consuming an item can also grant a friend code, grant VIP status and report how many uses
	/// are left.
	/// </summary>
	public string friendCode;
	public bool becameVIP;
	public string itemInstanceId;
	public int remainingUses;
    public RewardResult consumeReward;
}

[System.Serializable]
public class AttemptSpeedUpResult
{
    /// <summary>
    /// The cost reported for a speed-up attempt.
    /// </summary>
    public int cost;
}

[System.Serializable]
public class GetInventoryResult
{
    /// <summary>
    /// Placed counts and virtual currency balances keyed by string, returned with the item
    /// instances.
    /// </summary>
    public Dictionary<string, int> placedCounts;
    public Dictionary<string, int> virtualCurrencies;
    public List<ItemInstance> inventory;
}
