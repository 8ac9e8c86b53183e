/*
 * Static access to goal state: goal definitions and story chapters come from title data, and the
 * player's active and claimed chapters come from player data. Each property re-reads its manager
 * on every access, so the logger and constants are the only state held here. Progress calls pass
 * each event to every active chapter. CompleteGoal queues a popup, marks the chapter unviewed and
 * sends an event. Claiming moves a chapter from the active list to the claimed list, and
 * ChaptersAddedFromPlayFab rebuilds the active list from save data.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoalSystem
{
    #region VARIABLES
    public static DebugLogging logger = new DebugLogging(DebugLogging.DebugTypes.None, "[GOALS]");

    private const string playFabKey = "Goals";
    private static List<Goal> allGoals { get { return TitleDataManager.HatchTitleData.goalData; } }
    private static List<GoalChapter> allGoalStoryChapters { get { return TitleDataManager.HatchTitleData.goalStoryData; } }
    public static ActiveGoalData ActiveGoalData { get { return PlayerDataManager.HatchPlayerData.goals; } }
    public static List<GoalChapter> ActiveGoalChapters { get { return ActiveGoalData.activeGoalChapters; } }
    public static List<GoalChapter> ClaimedGoalChapters { get { return ActiveGoalData.claimedGoalChapters; } }
    #endregion

    /// <summary>
    /// Linear scan of the title-data goals that returns the first goal whose id matches, or null
    /// when none does; GetGoal below works the same way.
    /// </summary>
    public static Goal FindGoal(string _goalId)
    {
        for (int j = 0; j < allGoals.Count; j++)
        {
            if (allGoals[j].goalId == _goalId)
            {
                return allGoals[j];
            }
        }

        return null;
    }

    /// <summary>
    /// Searches active chapters in order and stops at the first chapter that holds the goal, so
    /// only that chapter is queued and reported; returns false and logs an error when no active
    /// chapter holds it.
    /// </summary>
    public static bool CompleteGoal(Goal _goal)
    {
        for (int i = 0; i < ActiveGoalChapters.Count; i++)
        {
            GoalChapter chapter = ActiveGoalChapters[i];
            for (int j = 0; j < chapter.goals.Count; j++)
            {
                if (chapter.goals[j] == _goal)
                {
                    logger.Log("COMPLETED GOAL '" + _goal.goalId + "', GoalType '" + _goal.goalType + "', inside story '" + chapter.storyId + "', chapter '" + chapter.chapter + "'.");
                    

                    UIMaster.GoalPopups.QueueGoalComplete(chapter);
                    // Marks the chapter unviewed so that CheckForUnviewedChapter reports true
                    // until the flag is set again.
                    chapter.beenViewedByPlayer = false;
                    // Keys the event data by story id with the chapter number as text, e.g. story
                    // "forest", chapter 2 gives {"forest": "2"}.
                    Dictionary<string, string> customData = new Dictionary<string, string>()
                    {
                        { chapter.storyId, chapter.chapter.ToString() },
                    };
                    GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.Goal_Completed, customData);
                    return true;
                }
            }
        }
        logger.LogError("Goal '" + _goal.goalId + "' could not be found anywhere in ActiveGoalChapters!");
        return false;
    }

    /// <summary>
    /// Each chapter decides for itself whether the goal type applies; amount defaults to 1.
    /// </summary>
    public static void ProgressGoals(Goal.GoalTypes _goalType, int _amount = 1)
    {
        for (int i = 0; i < ActiveGoalChapters.Count; i++)
        {
            ActiveGoalChapters[i].AddProgressIfRelevant(_goalType, _amount);
        }
    }

    public static void ProgressGoalsByItem(ItemData _itemData, int _amount, Goal.GoalTypes _goalType)
    {
        for (int i = 0; i < ActiveGoalChapters.Count; i++)
        {
            ActiveGoalChapters[i].AddProgressIfRelevantByItem(_goalType, _amount, _itemData);
        }
    }

    /// <summary>
    /// Passes the value just reached, not an increment, to every active chapter.
    /// </summary>
    public static void ProgressGoalsTowardsFixedTarget(Goal.GoalTypes _goalType, int _targetJustReached)
    {
        for (int i = 0; i < ActiveGoalChapters.Count; i++)
        {
            ActiveGoalChapters[i].ProgressIfRelevantTowardsFixedTarget(_goalType, _targetJustReached);
        }
    }

    private static Goal GetGoal(string _goalID)
    {
        for (int i = 0; i < allGoals.Count; i++)
        {
            Goal goal = allGoals[i];
            if (goal.goalId == _goalID)
            {
                return goal;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first goal of the type, scanning chapters in list order, or null when there is
    /// none.
    /// </summary>
    public static Goal HasActiveGoalOfType(Goal.GoalTypes _goalType)
    {
        for (int i = 0; i < ActiveGoalChapters.Count; i++)
        {
            Goal goal = ActiveGoalChapters[i].goals.Find(goal => goal.goalType == _goalType);
            if(goal != null)
            {
                return goal;
            }
        }

        return null;
    }

    public static bool CompletedChapterClaimed(GoalChapter _chapter)
    {
        // Remove returns false when the chapter is not active, so nothing is added to the claimed
        // list in that case and a chapter moves over at most once per activation.
        if(ActiveGoalChapters.Remove(_chapter))
        {
            ClaimedGoalChapters.Add(_chapter);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns 0 for an unknown story id.
    /// </summary>
    public static int GetNumChaptersInStory(string _storyId)
    {
        int countFound = 0;

        for(int i = 0; i < allGoalStoryChapters.Count; i++)
        {
            if(allGoalStoryChapters[i].storyId == _storyId)
            {
                countFound++;
            }
        }

        return countFound;
    }

    public static GoalChapter GetGoalChapter(string _storyId, int _chapter)
    {
        for (int i = 0; i < allGoalStoryChapters.Count; i++)
        {
            GoalChapter chapter = allGoalStoryChapters[i];
            if(chapter.storyId == _storyId && chapter.chapter == _chapter)
            {
                return chapter;
            }
        }

        Debug.LogWarning("Could not find GoalChapter '" + _storyId + "', chapter '" + _chapter + "' anywhere in GoalStories.csv");
        return null;
    }

    /// <summary>
    /// Returns only the first completed chapter in list order; null when none are complete.
    /// </summary>
    public static GoalChapter CheckForCompletedChapter()
    {
        for (int i = 0; i < ActiveGoalChapters.Count; i++)
        {
            if (ActiveGoalChapters[i].IsCompleted())
            {
                return ActiveGoalChapters[i];
            }
        }
        return null;
    }

    public static bool CheckForUnviewedChapter()
    {
        for(int i = 0; i < ActiveGoalChapters.Count; i++)
        {
            if(!ActiveGoalChapters[i].beenViewedByPlayer)
            {
                return true;
            }
        }
        return false;
    }

    public static void DeleteAll()
    {
        // Clearing allGoals empties the goal list held in title data itself.
        if(allGoals != null)
            allGoals.Clear();
        ActiveGoalChapters.Clear();
        ClaimedGoalChapters.Clear();
    }

    public static void ChaptersAddedFromPlayFab(List<ChapterSaveData> _chapters)
    {
        if (_chapters != null)
        {
            for (int i = 0; i < _chapters.Count; i++)
            {
                ChapterSaveData chapterData = _chapters[i];
                // Returns the title-data instance, so the goal state restored below changes that
                // shared chapter object.
                GoalChapter chapterFound = GetGoalChapter(chapterData.storyId, chapterData.chapter);
                // Saved chapters missing from title data are skipped; the lookup logs a warning.
                // There is no duplicate check before adding.
                if (chapterFound != null)
                {
                    chapterFound.UpdateGoalsFromSaveData(chapterData.goals);
                    chapterFound.StartAllGoals();
                    ActiveGoalChapters.Add(chapterFound);
                }
            }
        }
    }
    public const int maxActiveGoalChapters = 3;
}
