using System;

/// <summary>
/// How one kind of money generator earns, with one LevelData entry per upgrade level (0 to the
/// item's max level).
/// </summary>
[Serializable]
public class CurrencyGenData
{
    public bool IsInteractable;
    public bool GeneratesPassively;
    /// <summary>
    /// Odds of 1 in this value that a roaming interaction generates currency.
    /// </summary>
    public int GenerateFromInteractChance;
    public CurrencyGenLevelData[] LevelData;
}
