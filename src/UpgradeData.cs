using System;

/// <summary>
/// The upgrade track of one upgrade type; LevelData[n] is the step from level n to n + 1.
/// </summary>
[Serializable]
public class UpgradeData
{
    /// <summary>
    /// Level 0 is a building site, shown as under construction.
    /// </summary>
    public bool RequiresConstruction;
    public UpgradeLevelData[] LevelData;

    public int NumLevels { get { return LevelData.Length; } }
}
