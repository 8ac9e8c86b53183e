using System;
using System.Collections.Generic;

/// <summary>
/// The player's goal chapters: those in progress and those already claimed.
/// </summary>
[Serializable]
public class ActiveGoalData
{
    public List<GoalChapter> activeGoalChapters = new List<GoalChapter>();
    public List<GoalChapter> claimedGoalChapters = new List<GoalChapter>();
}
