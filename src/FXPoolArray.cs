using System;
using Malee;

/// <summary>
/// FXMaster's list of effect pools, one per FXTypes.
/// </summary>
[Serializable]
public class FXPoolArray : ReorderableArray<FXPool>
{
    public int Length
    {
        get { return Count; }
    }
}
