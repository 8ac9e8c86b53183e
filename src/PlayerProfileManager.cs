using System.Collections.Generic;
using UnityEngine;
using Zoo;

/// <summary>
/// The player's level and XP, kept in PlayerDataManager.HatchPlayerData.levelData["Player"]. The
/// "Player" level track of the title data gives, at index n, the XP that level n needs to reach
/// level n + 1; XP counts up within the current level. The track's length is the highest level.
/// </summary>
public class PlayerProfileManager : MonoBehaviour
{
    private const string levelType = "Player";

    #region ACCESSORS
    private static LevelSaveData PlayerLevel
    {
        get
        {
            Dictionary<string, LevelSaveData> levels = PlayerDataManager.HatchPlayerData.levelData;
            LevelSaveData level;
            if (!levels.TryGetValue(levelType, out level) || level == null)
            {
                level = new LevelSaveData();
                levels[levelType] = level;
            }
            return level;
        }
    }

    /// <summary>
    /// Counts from 0; the level shown to the player is one more.
    /// </summary>
    public static int CurrentLevel { get { return PlayerLevel.level; } }
    public static int CurrentXP { get { return PlayerLevel.xp; } }

    /// <summary>
    /// The XP this level needs to reach the next, or 0 at the highest level.
    /// </summary>
    public static int RequiredXP
    {
        get
        {
            LevelProgressionData levelData = TitleDataManager.GetLevelProgressionData(levelType, CurrentLevel);
            return levelData != null ? levelData.xpRequired : 0;
        }
    }

    /// <summary>
    /// Progress through the current level from 0 to 1; 1 at the highest level.
    /// </summary>
    public static float XPRatio
    {
        get
        {
            if (IsMaxLevel || RequiredXP <= 0)
            {
                return 1f;
            }
            return Mathf.Clamp01((float)CurrentXP / RequiredXP);
        }
    }

    public static bool IsMaxLevel { get { return CurrentLevel >= TitleDataManager.GetNumLevels(levelType); } }
    public static string CurrentLevelForDisplaying { get { return PlayerLevel.levelForDisplaying; } }
    public static string NextLevelForDisplaying { get { return (CurrentLevel + 2).ToString(); } }
    #endregion

    public void Init()
    {
        // A player with no saved level starts at level 0 with no XP.
        _ = PlayerLevel;
    }

    /// <summary>
    /// Adds XP and raises the level for each requirement it covers, carrying the rest over. The
    /// server is told through an event unless the XP is already on the server (PlayFabIgnored) or
    /// is being undone (RevertEvent), as for currencies.
    /// </summary>
    public void AddXP(int _amount, CurrencyManager.CurrencyModifyReasons _reason)
    {
        if (_amount == 0)
        {
            return;
        }

        if (_reason != CurrencyManager.CurrencyModifyReasons.PlayFabIgnored && _reason != CurrencyManager.CurrencyModifyReasons.RevertEvent)
        {
            PlayFabManager.AddEvent(new PlayFabEvent_ModifyXP(_amount, _reason));
        }

        LevelSaveData level = PlayerLevel;
        level.xp = Mathf.Max(0, level.xp + _amount);

        int levelsGained = 0;
        while (!IsMaxLevel && level.xp >= RequiredXP)
        {
            level.xp -= RequiredXP;
            level.level++;
            levelsGained++;
        }

        if (levelsGained > 0)
        {
            LevelledUp(levelsGained);
        }

        if (UIMaster.instance != null && UIMaster.CurrencyBar != null)
        {
            UIMaster.CurrencyBar.UpdatedLevelBar(XPRatio);
        }
    }

    /// <summary>
    /// Progresses the level goal and achievement, and queues the level-up popup with the levels
    /// gained; it shows now unless a minigame screen is open, else at the next trigger of the
    /// panel queue.
    /// </summary>
    private void LevelledUp(int _levelsGained)
    {
        GoalSystem.ProgressGoalsTowardsFixedTarget(Goal.GoalTypes.IncreasePlayerLevel, CurrentLevel + 1);
        if (GameMaster.AchievementManager != null)
        {
            GameMaster.AchievementManager.ProgressAchievementTowardsFixedValue(AchievementTypes.HighLevelHatchi, CurrentLevel + 1);
        }

        if (UIMaster.instance == null || UIMaster.PlayerLevelUp == null)
        {
            return;
        }

        for (int i = 0; i < _levelsGained; i++)
        {
            UIMaster.PlayerLevelUp.AddLevel();
        }

        if (!UI_PanelQueue.IsPanelQueued(PanelID.PlayerLevelUp))
        {
            UI_PanelQueue.QueuePanel(PanelID.PlayerLevelUp);
        }

        if (!PanelManager.Instance.IsScreenEnabled(PanelID.MinigameBase) &&
            !PanelManager.Instance.IsScreenEnabled(PanelID.MiniGameSelect))
        {
            UI_PanelQueue.TriggerPanel(PanelID.PlayerLevelUp);
        }
    }
}
