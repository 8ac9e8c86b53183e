using System;
using System.Collections.Generic;

/// <summary>
/// The outdoor world's placed items, keyed by world instance id, each the item's save data ("b" is
/// the inventory instance id), and the world's own data.
/// </summary>
[Serializable]
public class OutdoorSaveData
{
    public Dictionary<string, Dictionary<string, string>> allItems = new Dictionary<string, Dictionary<string, string>>();
    public OutdoorInstanceData instanceData = new OutdoorInstanceData();
}
