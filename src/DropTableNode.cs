using System;

/// <summary>
/// Serializable so Unity can save its public fields; Weight can't be negative.
/// </summary>
[Serializable]
public class DropTableNode
{
    /// <summary>
    /// Type of node
    /// </summary>
    public string ResultItemType;

    /// <summary>
    /// If node type is item, the item to grant
    /// </summary>
    public string ResultItem;

    /// <summary>
    /// Relative weight of this node.
    /// </summary>
    public uint Weight;
}
