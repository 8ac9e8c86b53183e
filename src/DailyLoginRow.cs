using System;

/// <summary>
/// One day of the daily login calendar; rewardName names a reward in the title data.
/// </summary>
[Serializable]
public class DailyLoginRow
{
    public string rewardName;
}
