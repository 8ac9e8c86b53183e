// Stand-in for the game's server (PlayFab title + CloudScript): what the server keeps for one player.
// All players live in one JSON file (see PlayFabServerStandIn). Field names of the nested records are the
// names the client's save classes use, so the read-only data can be parsed into them.
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace PlayFab.Server
{
    public class ServerPlayer
    {
        // Account
        public string WorldId;
        public string Password;
        public string PlayFabId;
        public string DisplayName;

        // PlayFab data
        public Dictionary<string, string> UserData = new Dictionary<string, string>();
        public List<ItemInstance> Inventory = new List<ItemInstance>();
        public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int> { { "CO", 0 }, { "GE", 0 } };
        public Dictionary<string, int> Statistics = new Dictionary<string, int>();
        public int NextInstanceId = 1;

        // Play time: the sessions' time added up, and when this session last called (UTC), in ticks
        public long PlayTime;
        public long LastCall;

        // Game state kept by CloudScript, sent to the client as read-only data
        public LevelRecord Level = new LevelRecord();
        public Dictionary<string, int> PlacedCounts = new Dictionary<string, int>();
        public MiscRecord Misc = new MiscRecord();
        public Dictionary<string, AchievementRecord> Achievements = new Dictionary<string, AchievementRecord>();
        public GoalsRecord Goals = new GoalsRecord();
        public ProfileRecord Profile = new ProfileRecord();
        public FtueRecord Ftue = new FtueRecord();

        // Social
        public List<string> Friends = new List<string>();
        public List<string> FriendRequestsSent = new List<string>();
        public int FailedCodesToday;
        public long FailedCodesDay;
        public int NextMessageId = 1;

        // Saved world: items by world instance id ("a"), and the world's custom save data
        public EnvironmentRecord Outdoor = new EnvironmentRecord();
        public Dictionary<string, EnvironmentRecord> Rooms = new Dictionary<string, EnvironmentRecord>();
        public Dictionary<string, UpgraderRecord> Upgrades = new Dictionary<string, UpgraderRecord>();
        public Dictionary<string, MoneyGeneratorRecord> MoneyGenerators = new Dictionary<string, MoneyGeneratorRecord>();
    }

    public class LevelRecord
    {
        public int level;
        public int xp;
        public string levelForDisplaying = "1";
    }

    public class MiscRecord
    {
        public string friendCode;
        public bool openedFTUEEgg;
        public PendingHatchRecord pendingHatchData;
        public LoginRecord loginData = new LoginRecord();
    }

    public class PendingHatchRecord
    {
        public string code = string.Empty;
        public bool becameVIP;
        public object redeemedRewards;
    }

    public class LoginRecord
    {
        public bool hasUnclaimed;
        public int streak;
        public int total;
        /// <summary>Epoch milliseconds of the last claim.</summary>
        public long lastCollectTime;
    }

    public class AchievementRecord
    {
        public int achievementType;
        public int level;
        public float progress;
        public int collectedLevel;
    }

    public class GoalsRecord
    {
        public List<ChapterRecord> activeChapters = new List<ChapterRecord>();
        public List<ChapterRecord> claimedChapters = new List<ChapterRecord>();
    }

    public class ChapterRecord
    {
        public string storyId;
        public int chapter;
        public List<GoalRecord> goals = new List<GoalRecord>();
    }

    public class GoalRecord
    {
        public string uniqueId;
        public string goalId;
        public int currentAmount;
    }

    public class ProfileRecord
    {
        public FavoriteHatchimalRecord favoriteHatchimalData;
        public int favoriteTheme = 1;
        public List<WallRecord> wall = new List<WallRecord>();
        public List<GiftRecord> gifts = new List<GiftRecord>();
        public List<MessageReceiptRecord> sentGifts = new List<MessageReceiptRecord>();
        public List<StickerReceiptRecord> sentStickers = new List<StickerReceiptRecord>();
        public int vipStatus;
    }

    public class FavoriteHatchimalRecord
    {
        public string hatchimalInstanceId;
        public string hatchimalId;
        public Dictionary<string, string> clothing = new Dictionary<string, string>();
    }

    public class WallRecord
    {
        public int sticker;
        public string displayName;
        public string playerId;
    }

    public class GiftRecord
    {
        public int msgId;
        public string sender;
        public string senderName;
        public RewardRecord reward;
    }

    /// <summary>The RewardRequest shape: what a gift or a named title reward holds.</summary>
    public class RewardRecord
    {
        public int xp;
        public int coins;
        public int gems;
        public string description;
        /// <summary>A RewardIcons value, kept as written (name or number).</summary>
        public Newtonsoft.Json.Linq.JToken icon;
        public List<string> items = new List<string>();
    }

    public class MessageReceiptRecord
    {
        public int msgId;
        public string reciever;
        public long timeCreated;
    }

    public class StickerReceiptRecord
    {
        public string reciever;
        public long timeCreated;
    }

    public class FtueRecord
    {
        public List<string> bookmarks = new List<string>();
        public bool allComplete;
    }

    public class EnvironmentRecord
    {
        public Dictionary<string, Dictionary<string, string>> allItems = new Dictionary<string, Dictionary<string, string>>();
        public Dictionary<string, string> customData = new Dictionary<string, string>();
    }

    public class UpgraderRecord
    {
        public int CurrentLevel;
        /// <summary>Epoch milliseconds when the running upgrade ends.</summary>
        public long UpgradeTime;
        public bool IsUpgrading;
    }

    public class MoneyGeneratorRecord
    {
        /// <summary>Epoch milliseconds of the last collection.</summary>
        public long LastCollectTime;
        public int ValueGenerated;
        public bool Active = true;
    }
}
