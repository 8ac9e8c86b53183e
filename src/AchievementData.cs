using System;
using System.Collections.Generic;

/// <summary>
/// One achievement's table from the title data: the progress needed for the first levels, the
/// formula for the levels past them, and the reward per collected level.
/// </summary>
[Serializable]
public class AchievementData
{
    public LocIDs nameId;
    public LocIDs descriptionId;
    public RewardType rewardType;
    /// <summary>
    /// Progress needed for each of the first levels; levels past the end use the formula below.
    /// </summary>
    public int[] initialProgress;
    public float requirementBase;
    public float requirementExponent;
    public float requirementAddition;
    public int progressValueAccuracy;
    public Dictionary<RewardType, AchievementRewardData> rewards = new Dictionary<RewardType, AchievementRewardData>();
}
