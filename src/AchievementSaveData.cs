/*
 * Serializable record of one achievement's type, level, progress and collected level.
 */
using System;
using UnityEngine;

[Serializable]
public class AchievementSaveData
{
    public AchievementTypes achievementType;
    public int level;
    public float progress;
    public int collectedLevel;
}
