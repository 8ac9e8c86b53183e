using System.Collections.Generic;

/// <summary>
/// The tutorial progress the server keeps: the names of the completed screens (one bookmark event
/// each), and allComplete once the whole tutorial is marked done.
/// </summary>
public class FTUESaveData
{
    public List<string> bookmarks = new List<string>();
    public bool allComplete;
}
