using System;

/// <summary>
/// An egg hatch that has been redeemed but not yet played: the code scanned and what it gave.
/// </summary>
[Serializable]
public class PendingEggHatch
{
    public string code;
    public RewardResult redeemedRewards;
    public bool becameVIP;
}
