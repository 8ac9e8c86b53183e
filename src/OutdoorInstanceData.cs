using System;
using System.Collections.Generic;

/// <summary>
/// The outdoor world's own data, as the client last sent it (GiggleTree, Plots, LastRecordedTime).
/// </summary>
[Serializable]
public class OutdoorInstanceData
{
    public Dictionary<string, string> customData = new Dictionary<string, string>();
}
