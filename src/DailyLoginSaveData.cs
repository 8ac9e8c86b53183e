using System;

/// <summary>
/// The player's daily login progress, kept by the server.
/// </summary>
[Serializable]
public class DailyLoginSaveData
{
    public bool hasUnclaimed;
    /// <summary>
    /// Index of the calendar row to claim next.
    /// </summary>
    public int streak;
    public long lastCollectTime;
    /// <summary>
    /// Rewards claimed in all.
    /// </summary>
    public int total;
}
