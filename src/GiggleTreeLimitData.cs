using System;

/// <summary>
/// What a giggle tree level allows, indexed by tree level from 0.
/// </summary>
[Serializable]
public class GiggleTreeLimitData
{
    /// <summary>
    /// Number of plots that can be unlocked, so plot IDs 0 to limitPlot - 1.
    /// </summary>
    public int limitPlot;
    public int limitBuildings;
    /// <summary>
    /// Name of the tree art under Resources/GiggleTree/.
    /// </summary>
    public string giggleTreePrefab;
}
