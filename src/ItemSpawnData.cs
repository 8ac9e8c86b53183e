using System.Collections.Generic;

/// <summary>
/// How PlacementManager spawns an item: a deferred spawn leaves flags and Init to the caller;
/// otherwise the flags are set and Init gets saveData and fromLoad.
/// </summary>
public class ItemSpawnData
{
    public bool deferred;
    /// <summary>
    /// Loaded items are neither reported as newly placed nor started one by one.
    /// </summary>
    public bool fromLoad;
    /// <summary>
    /// Empty unless the item is loaded from a save, so Init always gets a dictionary.
    /// </summary>
    public Dictionary<string, string> saveData = new Dictionary<string, string>();
    public PlacementItem.ItemFlags flags = PlacementItem.ItemFlags.None;
}
