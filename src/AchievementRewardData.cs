/*
 * Serializable holder for two integer reward settings, with no behavior.
 */
using System;

[Serializable]
public class AchievementRewardData
{
    public int incrementPerLevel;
    public int maxReward;    
}
