using System;

/// <summary>
/// What unlocking a plot costs, in coins or in gems.
/// </summary>
[Serializable]
public class PlotUnlockData
{
    public int unlockCoinCost;
    public int unlockGemCost;
}
