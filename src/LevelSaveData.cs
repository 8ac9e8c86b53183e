using System;

/// <summary>
/// A level and the XP into it; level counts from 0 and is shown from 1.
/// </summary>
[Serializable]
public class LevelSaveData
{
    public int level;
    public int xp;

    public string levelForDisplaying { get { return (level + 1).ToString(); } }
}
