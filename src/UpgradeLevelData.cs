using System;

[Serializable]
public class UpgradeLevelData
{
    /// <summary>
    /// Seconds the upgrade takes.
    /// </summary>
    public int upgradeTime;
    public MoneyValueCollection upgradeCost = new MoneyValueCollection();
}
