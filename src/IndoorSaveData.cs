using System;
using System.Collections.Generic;

/// <summary>
/// A room's placed items, keyed by world instance id, each the item's save data ("b" is the
/// inventory instance id).
/// </summary>
[Serializable]
public class IndoorSaveData
{
    public Dictionary<string, Dictionary<string, string>> allItems = new Dictionary<string, Dictionary<string, string>>();
}
