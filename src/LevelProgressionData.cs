using System;

/// <summary>
/// Entry n of a level track: the XP it takes to go from level n to n + 1, and the reward (named in
/// the title data) for doing so.
/// </summary>
[Serializable]
public class LevelProgressionData
{
    public int xpRequired;
    public string rewardName;
}
