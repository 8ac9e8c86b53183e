/*
 * Tracks one achievement's progress, completed level and collected level, with thresholds and
 * rewards computed from the AchievementData looked up by type. Progress is a running total: each
 * time it reaches RequiredProgress the level goes up and the next threshold is cached, so one call
 * can complete several levels. Collecting asks the PlayFab manager to claim a level and, on
 * success, raises CollectedLevel and recomputes the reward and collection figures. State changes
 * are reported to AchievementManager, which raises the public events.
 */
using System;
using UnityEngine;

[Serializable]
public class HatchiAchievement
{
    #region Public Variables

    #endregion

    #region Actions

    public Action<CollectAchievementResult> onCollected;
    public Action<HatchiAchievement> onAchievementComplete;

    #endregion

    #region Properties

    public AchievementTypes AchievementType { get; private set; }
    public int Level { get; private set; }
    public int CollectedLevel { get; private set; }
    public float Progress { get; private set; }
    /// <summary>
    /// True while there are completed levels whose reward has not been collected.
    /// </summary>
    public bool HasPendingRewards => CollectedLevel < Level;
    public RewardResult NextReward { get; private set; }
    public AchievementData Data => TitleDataManager.GetAchievementData(AchievementType);

    public int RewardAmount
    {
        get
        {
            // Reports the next reward in the achievement's own reward currency; any other reward
            // type gives 0.
            switch (Data.rewardType)
            {
                case RewardType.Gems:
                    return NextReward.gems;
                case RewardType.Coins:
                    return NextReward.coins;
                case RewardType.XP:
                    return NextReward.xp;
            }
            return 0;
        }
    }
    public Sprite RewardIcon { get; private set; }
    public float CollectionProgress { get; private set; }
    public float RequiredProgress { get; private set; }
    public int StarsAchieved => Mathf.Min(GameMaster.AchievementManager.MaxStars, CollectedLevel);
    /// <summary>
    /// Levels beyond the star cap: with MaxStars 5 and Level 7 this is 2. Unlike StarsAchieved it
    /// counts completed levels, not collected ones.
    /// </summary>
    public int PrestigeLevel => Level > GameMaster.AchievementManager.MaxStars ? Level - GameMaster.AchievementManager.MaxStars : 0;
    public bool CompletedAllStars => CollectedLevel >= GameMaster.AchievementManager.MaxStars;

    #endregion

    #region Methods

    public void Init(AchievementTypes _type, AchievementSaveData _data = null)
    {
        AchievementType = _type;
        // Without save data the current values are kept, which is zero for a new instance and the
        // previous values when reloading.
        if (_data != null)
        {
            Level = _data.level;
            Progress = _data.progress;
            CollectedLevel = _data.collectedLevel;
        }

        // The caches read Level and CollectedLevel, so they must run after those are set.
        CacheNextLevel();
        CacheNextReward();
        CacheCollectionLevel();

        switch (Data.rewardType)
        {
            case RewardType.Coins:
                RewardIcon = DataLoader.GlobalResources.CoinSprite;
                break;
            case RewardType.Gems:
                RewardIcon = DataLoader.GlobalResources.GemSprite;
                break;
            case RewardType.XP:
                RewardIcon = DataLoader.GlobalResources.XPSprite;
                break;
        }
    }

    public void ProgressAchievement(float _value, bool _towardsFixedValue = false)
    {
        // Fixed-value mode turns an absolute reading into a delta: with Progress 3 and _value 7 it
        // adds 4, and a _value below 3 is ignored.
        if (_towardsFixedValue)
        {
            if (_value < Progress)
                return;

            _value -= Progress;
        }

        Progress += _value;
        // Listeners and the analytics event get the amount added, not the new total.
        GameMaster.AchievementManager.OnAchievementProgressed(AchievementType, _value);
        PlayFabManager.AddEvent(new PlayFabEvent_ProgressAchievement(AchievementType, _value));

        // Progress is never reduced, so the thresholds are cumulative: with thresholds 5 and 10
        // and Progress rising to 12, two levels complete in this loop.
        while (Progress >= RequiredProgress)
        {
            AchievementCompleted();
        }
    }

    public void ProgressAchievement(int _value)
    {
        ProgressAchievement(_value, false);
    }

    public void ProgressAchievement(bool _value)
    {
        ProgressAchievement(1f, false);
    }

    private void AchievementCompleted()
    {
        var swrveParams = new System.Collections.Generic.Dictionary<string, string>
        {
            { AchievementType.ToString(), Level.ToString() }
        };
        GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.Achievement_Completed, swrveParams);

        Level++;
        CacheNextLevel();

        // Reports the level just finished: Level 2 becomes 3, and 2 is reported.
        GameMaster.AchievementManager.OnAchievementCompleted(AchievementType, Level - 1);
    }

    public void CompleteLevel()
    {
        ProgressAchievement(RequiredProgress - Progress, false);
    }

    public void Collect()
    {
        // Does nothing when there is no uncollected level; the blocker stays up until one of the
        // callbacks runs.
        if (CollectedLevel < Level)
        {
            UIMaster.SpinningBlocker.Show();
            GameMaster.PlayFabManager.CollectAchievement(AchievementType, CollectComplete, CollectFailed);
        }
    }

    private void CollectComplete(CollectAchievementResult _result)
    {
        UIMaster.SpinningBlocker.Hide();
        // The manager event fires before CollectedLevel is incremented, so its listeners see the
        // old value.
        GameMaster.AchievementManager.OnAchievementCollected(AchievementType);
        CollectedLevel++;
        CacheCollectionLevel();
        CacheNextReward();
        onCollected?.Invoke(_result);
    }

    private void CollectFailed(HatchiPlayFabError _error)
    {
        UIMaster.SpinningBlocker.Hide();
        // On failure nothing about the achievement changes, so Collect can be tried again.
        HatchiErrorUtils.DisplayGenericCategorizedError(_error, null);
    }

    public string[] GetLocSubstrings()
    {
        return new string[] { CollectionProgress.ToString() };
    }
    #endregion

    #region Private Methods
    
    private void CacheNextLevel()
    {
        if (Level < Data.initialProgress.Length)
        {
            RequiredProgress = Data.initialProgress[Level];
        }
        else
        {
            // Beyond the table, the threshold is base raised to Level plus exponent, plus
            // addition, truncated to int and passed to ZeroOutInt. With base 2, exponent 1,
            // addition 0 and Level 4 that is 32 before ZeroOutInt.
            RequiredProgress = HatchiUtils.ZeroOutInt((int)(Mathf.Pow(Data.requirementBase, Level + Data.requirementExponent) + Data.requirementAddition), Data.progressValueAccuracy);
        }
    }

    private void CacheCollectionLevel()
    {
        // Same rule as CacheNextLevel but keyed on the collected level, giving the figure
        // GetLocSubstrings shows.
        if (CollectedLevel < Data.initialProgress.Length)
        {
            CollectionProgress = Data.initialProgress[CollectedLevel];
        }
        else
        {
            CollectionProgress = HatchiUtils.ZeroOutInt((int)(Mathf.Pow(Data.requirementBase, CollectedLevel + Data.requirementExponent) + Data.requirementAddition), Data.progressValueAccuracy);
        }
    }

    private void CacheNextReward()
    {
        // Each reward present grows by its increment per level and is capped: increment 5 and max
        // 20 give 15 at CollectedLevel 2, and 20 from CollectedLevel 3 on.
        NextReward = new RewardResult();

        if (Data.rewards.ContainsKey(RewardType.XP))
        {
            NextReward.xp = Mathf.Min(Data.rewards[RewardType.XP].incrementPerLevel * (CollectedLevel + 1), Data.rewards[RewardType.XP].maxReward);
        }

        if (Data.rewards.ContainsKey(RewardType.Gems))
        {
            NextReward.gems = Mathf.Min(Data.rewards[RewardType.Gems].incrementPerLevel * (CollectedLevel + 1), Data.rewards[RewardType.Gems].maxReward);
        }

        if (Data.rewards.ContainsKey(RewardType.Coins))
        {
            NextReward.coins = Mathf.Min(Data.rewards[RewardType.Coins].incrementPerLevel * (CollectedLevel + 1), Data.rewards[RewardType.Coins].maxReward);
        }
    }
    #endregion
}
