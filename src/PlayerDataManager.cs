using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// The player's save data. At start it is parsed from the merged user data (key to record, each
/// record's Value a JSON string) under these keys, any of which may be missing:
/// "profileData" (ProfilePlayerData), "PlayerPrefs" (PlayerPrefsData, the one section the client
/// writes back), "miscData" (MiscData), "goals" ({"activeChapters": [ChapterSaveData],
/// "claimedChapters": [ChapterSaveData]}), "achievements" ({key: AchievementSaveData}),
/// "redeemedCodes" ([string]), "PlayerLevels" ({"Player": LevelSaveData}), "FTUE" (FTUESaveData) and
/// "upgradesAndMoney" (as below).
/// A world's save comes when its environment is downloaded: allItems is JSON of world instance id
/// to item save data, instanceData (outdoors) is JSON of the world's custom data dictionary, and
/// upgradesAndMoney is JSON {"upgrades": {instanceId: UpgraderData}, "moneyGenerators":
/// {instanceId: MoneyGeneratorData}}.
/// </summary>
public static class PlayerDataManager
{
    #region VARIABLES
    private const string profileDataKey = "profileData";
    private const string playerPrefsKey = "PlayerPrefs";
    private const string miscDataKey = "miscData";
    private const string goalsKey = "goals";
    private const string achievementsKey = "achievements";
    private const string redeemedCodesKey = "redeemedCodes";
    private const string playerLevelsKey = "PlayerLevels";
    private const string upgradesAndMoneyKey = "upgradesAndMoney";
    private const string ftueKey = "FTUE";

    private static Dictionary<string, ItemUpgrade.UpgraderData> upgradeSaveData = new Dictionary<string, ItemUpgrade.UpgraderData>();
    private static Dictionary<string, MoneyGenerator.MoneyGeneratorData> moneyGeneratorSaveData = new Dictionary<string, MoneyGenerator.MoneyGeneratorData>();

    public static PlayerData HatchPlayerData { get; private set; }

    /// <summary>
    /// The same value as HatchPlayerData.miscData.pendingHatchData.
    /// </summary>
    public static PendingEggHatch PendingHatchData
    {
        get { return HatchPlayerData.miscData.pendingHatchData; }
        set { HatchPlayerData.miscData.pendingHatchData = value; }
    }

    /// <summary>
    /// The owned pet chosen as favourite on the profile, or null.
    /// </summary>
    public static InventoryItem_Hatchimal FavouriteCharacter
    {
        get
        {
            FavoriteHatchimalData favourite = HatchPlayerData.profileData.playerData.favoriteHatchimalData;
            if (favourite == null || string.IsNullOrEmpty(favourite.hatchimalInstanceId))
            {
                return null;
            }
            return GameMaster.InventoryManager.Get(favourite.hatchimalInstanceId) as InventoryItem_Hatchimal;
        }
    }
    #endregion

    #region DATA
    public class PlayerData
    {
        public GetProfileDetailsResult profileData = new GetProfileDetailsResult()
        {
            playerData = new ProfilePlayerData(),
            friends = new PlayFabFriendsListResult()
            {
                friends = new List<FriendInfo>(),
                pending = new List<PlayFabManager.PlayFabFriendDetails>()
            }
        };
        public PlayerPrefsData playerPrefs = new PlayerPrefsData();
        public MiscData miscData = new MiscData();
        public ActiveGoalData goals = new ActiveGoalData();
        public Dictionary<AchievementTypes, HatchiAchievement> achievements = new Dictionary<AchievementTypes, HatchiAchievement>();
        public List<string> redeemedCodes = new List<string>();
        /// <summary>
        /// Levels by track; "Player" is the player's level.
        /// </summary>
        public Dictionary<string, LevelSaveData> levelData = new Dictionary<string, LevelSaveData>();
        /// <summary>
        /// Null until the outdoor world is downloaded.
        /// </summary>
        public OutdoorSaveData outdoorSaveData;
        /// <summary>
        /// Rooms by house instance id, each added when the room is downloaded.
        /// </summary>
        public Dictionary<int, IndoorSaveData> roomSaveData = new Dictionary<int, IndoorSaveData>();
        /// <summary>
        /// The tutorial screens completed so far.
        /// </summary>
        public FTUESaveData ftueData = new FTUESaveData();
    }

    /// <summary>
    /// The client's own section, written back with PushPlayerData("PlayerPrefs").
    /// </summary>
    public class PlayerPrefsData
    {
        public bool firstPlay;
        public bool firstInteraction;
        public float secondsPlayed;
        public bool purchasedFPP;
        public int codesScanned;
        public bool hasCodeAtStart;
        public Dictionary<MinigameTypes, int> highscores = new Dictionary<MinigameTypes, int>()
        {
            { MinigameTypes.HatchingEgg, 0 },
            { MinigameTypes.DanceParty, 0 },
            { MinigameTypes.EggSitting, 0 },
            { MinigameTypes.FruitCatching, 0 },
        };
    }

    public class MiscData
    {
        public string friendCode = string.Empty;
        public bool openedFTUEEgg;
        public DailyLoginSaveData loginData = new DailyLoginSaveData();
        public PendingEggHatch pendingHatchData;
    }
    #endregion

    #region PARSING
    public static void Init()
    {
        HatchPlayerData = new PlayerData();
        upgradeSaveData.Clear();
        moneyGeneratorSaveData.Clear();
    }

    /// <summary>
    /// Needs the title data parsed first: goal chapters and achievements are built from it.
    /// </summary>
    public static void ParsePlayerData(string _json)
    {
        Dictionary<string, UserDataRecord> records = JsonConvert.DeserializeObject<Dictionary<string, UserDataRecord>>(_json);

        HatchPlayerData.profileData.playerData = Parse(records, profileDataKey, HatchPlayerData.profileData.playerData);
        HatchPlayerData.playerPrefs = Parse(records, playerPrefsKey, HatchPlayerData.playerPrefs);
        HatchPlayerData.miscData = Parse(records, miscDataKey, HatchPlayerData.miscData);
        HatchPlayerData.redeemedCodes = Parse(records, redeemedCodesKey, HatchPlayerData.redeemedCodes);
        HatchPlayerData.levelData = Parse(records, playerLevelsKey, HatchPlayerData.levelData);
        HatchPlayerData.ftueData = Parse(records, ftueKey, HatchPlayerData.ftueData);

        UserDataRecord upgradesAndMoney;
        if (records.TryGetValue(upgradesAndMoneyKey, out upgradesAndMoney))
        {
            ParseUpgradesAndMoney(upgradesAndMoney.Value);
        }

        // Chapters are the title data's own chapters, with the saved progress applied.
        HatchPlayerData.goals = new ActiveGoalData();
        Dictionary<string, List<ChapterSaveData>> goalSave = Parse(records, goalsKey, new Dictionary<string, List<ChapterSaveData>>());
        List<ChapterSaveData> chapters;
        if (goalSave.TryGetValue("activeChapters", out chapters))
        {
            GoalSystem.ChaptersAddedFromPlayFab(chapters);
        }
        if (goalSave.TryGetValue("claimedChapters", out chapters))
        {
            foreach (ChapterSaveData chapterSave in chapters)
            {
                GoalChapter chapter = GoalSystem.GetGoalChapter(chapterSave.storyId, chapterSave.chapter);
                if (chapter != null)
                {
                    chapter.UpdateGoalsFromSaveData(chapterSave.goals);
                    HatchPlayerData.goals.claimedGoalChapters.Add(chapter);
                }
            }
        }

        // Every achievement in the title data is live, from its save if there is one.
        HatchPlayerData.achievements = new Dictionary<AchievementTypes, HatchiAchievement>();
        List<AchievementSaveData> achievementSaves = new List<AchievementSaveData>(Parse(records, achievementsKey, new Dictionary<string, AchievementSaveData>()).Values);
        foreach (AchievementTypes type in TitleDataManager.HatchTitleData.achievementData.Keys)
        {
            HatchiAchievement achievement = new HatchiAchievement();
            achievement.Init(type, achievementSaves.Find(_save => _save.achievementType == type));
            HatchPlayerData.achievements.Add(type, achievement);
        }
    }

    /// <summary>
    /// A missing key keeps _default.
    /// </summary>
    private static T Parse<T>(Dictionary<string, UserDataRecord> _records, string _key, T _default)
    {
        UserDataRecord record;
        if (_records.TryGetValue(_key, out record) && record != null)
        {
            return ParseJson(record.Value, _default);
        }
        return _default;
    }
    #endregion

    #region SAVING
    /// <summary>
    /// Sends the named sections (comma separated; "PlayerPrefs") to the server as user data. With
    /// _doReset a section goes back to its defaults first. _onSuccess gets the data sent.
    /// </summary>
    public static void PushPlayerData(string playerDataPushSections, bool _doReset = false, Action<Dictionary<string, string>> _onSuccess = null, Action<HatchiPlayFabError> _onFailed = null)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        foreach (string section in playerDataPushSections.Split(','))
        {
            switch (section.Trim())
            {
                case playerPrefsKey:
                    if (_doReset)
                    {
                        HatchPlayerData.playerPrefs = new PlayerPrefsData();
                    }
                    data[playerPrefsKey] = JsonConvert.SerializeObject(HatchPlayerData.playerPrefs);
                    break;
                default:
                    Debug.LogError("Unknown player data section '" + section + "'");
                    break;
            }
        }

        GameMaster.PlayFabManager.UpdatePlayerData(data, () => _onSuccess?.Invoke(data), _onFailed);
    }
    #endregion

    #region WORLD SAVES
    public static void DownloadSaveData(EnvironmentTypes _environment, Action<RetrieveSaveDataResult> _complete, Action<HatchiPlayFabError> _failed)
    {
        DownloadSaveData(_environment, -1, _complete, _failed);
    }

    /// <summary>
    /// Fetches the outdoor world or a room and stores it in HatchPlayerData before _complete runs.
    /// </summary>
    public static void DownloadSaveData(EnvironmentTypes _environment, int _roomId, Action<RetrieveSaveDataResult> _complete, Action<HatchiPlayFabError> _failed)
    {
        GameMaster.PlayFabManager.RetrieveSaveData(_environment, (RetrieveSaveDataResult _result) =>
        {
            Dictionary<string, Dictionary<string, string>> allItems = ParseJson(_result.allItems, new Dictionary<string, Dictionary<string, string>>());
            if (_environment == EnvironmentTypes.Indoor)
            {
                HatchPlayerData.roomSaveData[_roomId] = new IndoorSaveData() { allItems = allItems };
            }
            else
            {
                HatchPlayerData.outdoorSaveData = new OutdoorSaveData()
                {
                    allItems = allItems,
                    instanceData = new OutdoorInstanceData() { customData = ParseJson(_result.instanceData, new Dictionary<string, string>()) }
                };
            }

            ParseUpgradesAndMoney(_result.upgradesAndMoney);
            _complete?.Invoke(_result);
        }, _failed, _roomId);
    }

    /// <summary>
    /// Adds the upgrader and money generator saves in _json to those already known.
    /// </summary>
    private static void ParseUpgradesAndMoney(string _json)
    {
        if (string.IsNullOrEmpty(_json))
        {
            return;
        }

        JObject upgradesAndMoney = JObject.Parse(_json);
        if (upgradesAndMoney["upgrades"] != null)
        {
            foreach (var pair in upgradesAndMoney["upgrades"].ToObject<Dictionary<string, ItemUpgrade.UpgraderData>>())
            {
                upgradeSaveData[pair.Key] = pair.Value;
            }
        }
        if (upgradesAndMoney["moneyGenerators"] != null)
        {
            foreach (var pair in upgradesAndMoney["moneyGenerators"].ToObject<Dictionary<string, MoneyGenerator.MoneyGeneratorData>>())
            {
                moneyGeneratorSaveData[pair.Key] = pair.Value;
            }
        }
    }

    private static T ParseJson<T>(string _json, T _default)
    {
        return string.IsNullOrEmpty(_json) ? _default : JsonConvert.DeserializeObject<T>(_json);
    }

    /// <summary>
    /// The saved state of an upgrader; one with no save starts at level 0 and is kept, so changes
    /// made to it stay.
    /// </summary>
    public static ItemUpgrade.UpgraderData GetUpgradeSaveData(string _instanceId)
    {
        ItemUpgrade.UpgraderData data;
        if (!upgradeSaveData.TryGetValue(_instanceId, out data))
        {
            data = new ItemUpgrade.UpgraderData();
            upgradeSaveData[_instanceId] = data;
        }
        return data;
    }

    /// <summary>
    /// The saved state of a money generator, or null if it has none.
    /// </summary>
    public static MoneyGenerator.MoneyGeneratorData GetMoneyGeneratorSaveData(string _instanceId)
    {
        MoneyGenerator.MoneyGeneratorData data;
        return moneyGeneratorSaveData.TryGetValue(_instanceId, out data) ? data : null;
    }
    #endregion

    #region SOCIAL
    public static bool IsFriendsWith(string _playFabId)
    {
        PlayFabFriendsListResult friends = HatchPlayerData.profileData.friends;
        return friends != null && friends.friends != null && friends.friends.Exists(_friend => _friend.FriendPlayFabId == _playFabId);
    }
    #endregion
}
