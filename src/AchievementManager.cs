/*
 * Fronts the achievement objects stored in the player data. Callers progress, complete a level of,
 * or collect an achievement by type, and the call is forwarded to the matching HatchiAchievement;
 * types missing from the dictionary are ignored. Each HatchiAchievement reports back through the
 * internal OnAchievement methods, which raise the public actions for listeners. The manager keeps
 * no achievement state of its own, and MaxStars is the star cap the achievements read.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ClockStone;
using UnityEngine;

public class AchievementManager : MonoBehaviour
{
    #region SerializedFields

    #endregion

    #region Member Variables

    #endregion

    #region Actions

    public Action<AchievementTypes> onAchievementCollected;
    public Action<AchievementTypes, int> onAchievementCompleted;
    public Action<AchievementTypes, float> onAchievementProgressed;

    #endregion

    #region Properties

    public int MaxStars => maxStars;

    /// <summary>
    /// True as soon as any achievement has CollectedLevel below Level, meaning a completed level
    /// whose reward has not been collected yet.
    /// </summary>
    public bool HasUnclaimedAchievement
    {
        get
        {
            foreach (KeyValuePair<AchievementTypes, HatchiAchievement> achievement in achievements)
            {
                if (achievement.Value.HasPendingRewards)
                    return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Read through on every access, so changes to the player data's dictionary are seen at once.
    /// </summary>
    private Dictionary<AchievementTypes, HatchiAchievement> achievements => PlayerDataManager.HatchPlayerData.achievements;

    #endregion

    #region Unity Methods

    #endregion

    #region Methods

    private void RemakeAchievements()
    {
        // Adds the types cast from 1 to 14; Dictionary.Add throws if any of them is already
        // present.
        for (int i = 1; i < 15; i++)
        {
            AddAchievement((AchievementTypes)i);
        }
    }

    [SerializeField]
    private int maxStars = 5;


    /// <summary>
    /// With no save data the new achievement starts from its default level and progress. Throws if
    /// the type already has an entry.
    /// </summary>
    public virtual HatchiAchievement AddAchievement(AchievementTypes _type, AchievementSaveData _saveData = null)
    {
        HatchiAchievement achievement = new HatchiAchievement();
        achievement.Init(_type, _saveData);
        achievements.Add(_type, achievement);
        return achievement;
    }

    public void ReloadAchievement(HatchiAchievement _achievement, AchievementSaveData _saveData)
    {
        _achievement.Init(_achievement.AchievementType, _saveData);
    }

    public void ProgressAchievement(AchievementTypes _type, float _amount, bool _towardsFixedValue = false)
    {
        HatchiAchievement achievement = GetAchievement(_type);

        if (achievement != null)
            achievement.ProgressAchievement(_amount, _towardsFixedValue);
    }

    /// <summary>
    /// Defaults to one unit of progress, added to the current total.
    /// </summary>
    public void ProgressAchievement(AchievementTypes _type, int _amount = 1)
    {
        ProgressAchievement(_type, _amount, false);
    }

    /// <summary>
    /// Sets progress to _amount rather than adding it, and only when _amount is not below the
    /// current progress.
    /// </summary>
    public void ProgressAchievementTowardsFixedValue(AchievementTypes _type, int _amount)
    {
        ProgressAchievement(_type, _amount, true);
    }

    public void CompleteAchievementLevel(AchievementTypes _type)
    {
        HatchiAchievement achievement = GetAchievement(_type);

        if (achievement != null)
            achievement.CompleteLevel();
    }

    public void CollectAchievement(AchievementTypes _type)
    {
        HatchiAchievement achievement = GetAchievement(_type);

        if (achievement != null)
            achievement.Collect();
    }

    public HatchiAchievement GetAchievement(AchievementTypes _type)
    {
        return achievements.ContainsKey(_type) ? achievements[_type] : null;
    }

    /// <summary>
    /// ToArray returns a new array, so callers can keep it while achievements are added.
    /// </summary>
    public HatchiAchievement[] GetActiveAchievements()
    {
        return achievements.Values.ToArray();
    }

    /// <summary>
    /// Called by HatchiAchievement with the level just finished, after its Level has been
    /// incremented.
    /// </summary>
    internal virtual void OnAchievementCompleted(AchievementTypes _achievement, int _completedLevel)
    {
        onAchievementCompleted?.Invoke(_achievement, _completedLevel);
    }

    internal virtual void OnAchievementCollected(AchievementTypes _achievement)
    {
        onAchievementCollected?.Invoke(_achievement);
    }

    internal virtual void OnAchievementProgressed(AchievementTypes _achievement, float _progress)
    {
        onAchievementProgressed?.Invoke(_achievement, _progress);
    }

    #endregion
}
