using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The game's tables from the server's title data. The title data is a map of key to string; each
/// value read here is JSON, except Goals and GoalStories, which are CSV with a header row.
/// </summary>
public static class TitleDataManager
{
    #region VARIABLES
    private const string miscDataKey = "MiscData";
    private const string upgradeDataKey = "UpgradeData";
    private const string currencyGenDataKey = "CurrencyGenData";
    private const string plotUnlockDataKey = "PlotUnlockData";
    private const string giggleTreeLimitDataKey = "GiggleTreeLimitData";
    private const string achievementDataKey = "AchievementData";
    private const string rewardDataKey = "RewardData";
    private const string loginRewardDataKey = "LoginRewardData";
    private const string levelDataKey = "LevelData";
    private const string iapDataKey = "IAPData";
    private const string hatchimalCodesKey = "HatchimalCodes";
    private const string goalsKey = "Goals";
    private const string goalStoriesKey = "GoalStories";

    public static TitleData HatchTitleData { get; private set; }
    #endregion

    #region DATA
    public class TitleData
    {
        public MiscData miscData = new MiscData();
        public Dictionary<UpgradeTypes, UpgradeData> upgradeData = new Dictionary<UpgradeTypes, UpgradeData>();
        public Dictionary<GenerateCurrencyTypes, CurrencyGenData> currencyGenData = new Dictionary<GenerateCurrencyTypes, CurrencyGenData>();
        public Dictionary<Landscape.GridPlotIDs, PlotUnlockData> plotUnlockData = new Dictionary<Landscape.GridPlotIDs, PlotUnlockData>();
        /// <summary>
        /// Indexed by giggle tree level, one entry more than the tree's upgrade levels.
        /// </summary>
        public List<GiggleTreeLimitData> giggleTreeLimitData = new List<GiggleTreeLimitData>();
        public Dictionary<AchievementTypes, AchievementData> achievementData = new Dictionary<AchievementTypes, AchievementData>();
        /// <summary>
        /// The rewards that login rows and levels name.
        /// </summary>
        public Dictionary<string, RewardRequest> rewardData = new Dictionary<string, RewardRequest>();
        public List<DailyLoginRow> loginRewardData = new List<DailyLoginRow>();
        /// <summary>
        /// Level tracks by name: "Player", and "Minigame" + (int)MinigameTypes.
        /// </summary>
        public Dictionary<string, List<LevelProgressionData>> levelData = new Dictionary<string, List<LevelProgressionData>>();
        /// <summary>
        /// Real-money products by product id.
        /// </summary>
        public Dictionary<string, IAPData> iapData = new Dictionary<string, IAPData>();
        /// <summary>
        /// Toy codes to the catalog item id of the pet each one hatches.
        /// </summary>
        public Dictionary<string, string> hatchimalCodes = new Dictionary<string, string>();
        public List<Goal> goalData = new List<Goal>();
        public List<GoalChapter> goalStoryData = new List<GoalChapter>();
    }

    public class MiscData
    {
        /// <summary>
        /// Chance from 0 to 1 that tapping an item gives XP.
        /// </summary>
        public float xpTapChance;
        public int maxHouseItems;
        /// <summary>
        /// Minutes away per roaming interaction simulated.
        /// </summary>
        public float timePerInteractPerHatchimal;
        public int xpPerUpgradeMinute;
        /// <summary>
        /// Gems per minute of upgrade time skipped.
        /// </summary>
        public float upgradeSpeedUpCostMult;
    }
    #endregion

    #region PARSING
    public static void Init()
    {
        HatchTitleData = new TitleData();
    }

    /// <summary>
    /// Needs the item database and LocManager, since goals look up items and text as they are made.
    /// </summary>
    public static void ParseTitleData(string _json)
    {
        Dictionary<string, string> titleData = JsonConvert.DeserializeObject<Dictionary<string, string>>(_json);

        HatchTitleData.miscData = Parse(titleData, miscDataKey, HatchTitleData.miscData);
        HatchTitleData.upgradeData = Parse(titleData, upgradeDataKey, HatchTitleData.upgradeData);
        HatchTitleData.currencyGenData = Parse(titleData, currencyGenDataKey, HatchTitleData.currencyGenData);
        HatchTitleData.plotUnlockData = Parse(titleData, plotUnlockDataKey, HatchTitleData.plotUnlockData);
        HatchTitleData.giggleTreeLimitData = Parse(titleData, giggleTreeLimitDataKey, HatchTitleData.giggleTreeLimitData);
        HatchTitleData.achievementData = Parse(titleData, achievementDataKey, HatchTitleData.achievementData);
        HatchTitleData.rewardData = Parse(titleData, rewardDataKey, HatchTitleData.rewardData);
        HatchTitleData.loginRewardData = Parse(titleData, loginRewardDataKey, HatchTitleData.loginRewardData);
        HatchTitleData.levelData = Parse(titleData, levelDataKey, HatchTitleData.levelData);
        HatchTitleData.iapData = Parse(titleData, iapDataKey, HatchTitleData.iapData);
        HatchTitleData.hatchimalCodes = Parse(titleData, hatchimalCodesKey, HatchTitleData.hatchimalCodes);

        // Goals are stored before the chapters are made, because a chapter finds its goals in
        // goalData by id.
        HatchTitleData.goalData = new List<Goal>();
        foreach (string[] row in ReadCSV(titleData, goalsKey))
        {
            HatchTitleData.goalData.Add(new Goal(row));
        }

        HatchTitleData.goalStoryData = new List<GoalChapter>();
        foreach (string[] row in ReadCSV(titleData, goalStoriesKey))
        {
            HatchTitleData.goalStoryData.Add(new GoalChapter(row));
        }
    }

    /// <summary>
    /// A missing key keeps _default.
    /// </summary>
    private static T Parse<T>(Dictionary<string, string> _titleData, string _key, T _default)
    {
        string value;
        if (_titleData.TryGetValue(_key, out value) && !string.IsNullOrEmpty(value))
        {
            return JsonConvert.DeserializeObject<T>(value);
        }
        return _default;
    }

    /// <summary>
    /// The rows after the header (see MeldaRia.CSV); none for a missing key.
    /// </summary>
    private static List<string[]> ReadCSV(Dictionary<string, string> _titleData, string _key)
    {
        string text;
        _titleData.TryGetValue(_key, out text);
        return MeldaRia.CSV.PopulateFromCSV(text, true);
    }
    #endregion

    #region GETTERS
    public static UpgradeData GetUpgradeData(UpgradeTypes _type)
    {
        UpgradeData data;
        return HatchTitleData.upgradeData.TryGetValue(_type, out data) ? data : null;
    }

    public static CurrencyGenData GetCurrencyGenData(GenerateCurrencyTypes _type)
    {
        CurrencyGenData data;
        return HatchTitleData.currencyGenData.TryGetValue(_type, out data) ? data : null;
    }

    public static AchievementData GetAchievementData(AchievementTypes _type)
    {
        AchievementData data;
        return HatchTitleData.achievementData.TryGetValue(_type, out data) ? data : null;
    }

    public static RewardRequest GetReward(string _rewardName)
    {
        RewardRequest reward;
        return _rewardName != null && HatchTitleData.rewardData.TryGetValue(_rewardName, out reward) ? reward : null;
    }

    public static PlotUnlockData GetPlotCost(Landscape.GridPlotIDs _plotId)
    {
        PlotUnlockData data;
        return HatchTitleData.plotUnlockData.TryGetValue(_plotId, out data) ? data : null;
    }

    /// <summary>
    /// Levels past the last entry get the last entry's limits.
    /// </summary>
    public static GiggleTreeLimitData GetGiggleTreeLimitData(int _treeLevel)
    {
        List<GiggleTreeLimitData> limits = HatchTitleData.giggleTreeLimitData;
        return limits[System.Math.Min(_treeLevel, limits.Count - 1)];
    }

    /// <summary>
    /// Null when the track has no such level, including level -1.
    /// </summary>
    public static LevelProgressionData GetLevelProgressionData(string _levelType, int _level)
    {
        List<LevelProgressionData> levels;
        if (!HatchTitleData.levelData.TryGetValue(_levelType, out levels) || _level < 0 || _level >= levels.Count)
        {
            return null;
        }
        return levels[_level];
    }

    public static int GetNumLevels(string _levelType)
    {
        List<LevelProgressionData> levels;
        return HatchTitleData.levelData.TryGetValue(_levelType, out levels) ? levels.Count : 0;
    }

    /// <summary>
    /// A new list of up to _count levels from _startLevel, cut at the end of the track.
    /// </summary>
    public static List<LevelProgressionData> GetLevelDataRange(string _levelType, int _startLevel, int _count)
    {
        List<LevelProgressionData> range = new List<LevelProgressionData>();
        for (int i = _startLevel; i < _startLevel + _count; i++)
        {
            LevelProgressionData level = GetLevelProgressionData(_levelType, i);
            if (level != null)
            {
                range.Add(level);
            }
        }
        return range;
    }

    /// <summary>
    /// The pet a toy code hatches, or null for a code the title data doesn't list.
    /// </summary>
    public static ItemData GetHatchimalItemDataFromCode(string _code)
    {
        string itemId;
        if (string.IsNullOrEmpty(_code) || !HatchTitleData.hatchimalCodes.TryGetValue(_code, out itemId))
        {
            return null;
        }
        return DataLoader.GetItemData(itemId.GetHashCode());
    }
    #endregion
}
