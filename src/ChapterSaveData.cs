using System;
using System.Collections.Generic;

/// <summary>
/// A goal chapter as the server keeps it: the story and chapter that name it in the title data, and
/// the progress of its goals.
/// </summary>
[Serializable]
public class ChapterSaveData
{
    public string storyId;
    public int chapter;
    public List<GoalSaveData> goals = new List<GoalSaveData>();
}
