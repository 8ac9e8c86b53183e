using System;
using UnityEngine;

/// <summary>
/// The first-run tutorial. Its screens (FTUE_Consts.ScreenLabels, in value order) are completed
/// one at a time as the player reaches them; the game's scripts complete a screen only while it is
/// the current one. Each completed screen goes to the server as a bookmark event, and the server's
/// record comes back at start in PlayerDataManager.HatchPlayerData.ftueData.
/// </summary>
public class FTUEManager : MonoBehaviour
{
    [Serializable]
    public class FTUEScreen
    {
        public FTUE_Consts.ScreenLabels screenLabel;

        /// <summary>
        /// What the tutorial's panel shows on this screen (its prompt), active only while it is
        /// the current screen.
        /// </summary>
        public GameObject screenObject;
    }

    /// <summary>
    /// The screens that show something of their own; the others only wait for the game.
    /// </summary>
    [SerializeField] FTUEScreen[] shownScreens = new FTUEScreen[0];

    private static readonly FTUE_Consts.ScreenLabels[] screens = GetScreens();

    /// <summary>
    /// Index in screens of the current screen; screens.Length once the tutorial is done.
    /// </summary>
    private int currentIndex;

    public bool IsFTUECompleted { get { return currentIndex >= screens.Length; } }

    /// <summary>
    /// The screen the player is on, or null once the tutorial is done.
    /// </summary>
    public FTUEScreen CurrentScreen { get; private set; }

    /// <summary>
    /// Picks the tutorial up after the last screen the server has a bookmark for.
    /// </summary>
    public void Init()
    {
        currentIndex = 0;
        FTUESaveData save = PlayerDataManager.HatchPlayerData.ftueData;
        if (save != null && save.allComplete)
        {
            currentIndex = screens.Length;
        }
        else if (save != null && save.bookmarks != null)
        {
            foreach (string bookmark in save.bookmarks)
            {
                FTUE_Consts.ScreenLabels label;
                if (Enum.TryParse(bookmark, out label))
                {
                    currentIndex = Mathf.Max(currentIndex, Array.IndexOf(screens, label) + 1);
                }
            }
        }
        RefreshCurrentScreen();
    }

    /// <summary>
    /// Completes the current screen if it is _label. True if it was.
    /// </summary>
    public bool CompleteScreenIfMatching(FTUE_Consts.ScreenLabels _label)
    {
        if (IsFTUECompleted || CurrentScreen.screenLabel != _label)
        {
            return false;
        }

        CompleteCurrentScreen();
        return true;
    }

    /// <summary>
    /// Completes every screen before _label, so _label becomes the current screen.
    /// </summary>
    public void CompleteAllScreensTo(FTUE_Consts.ScreenLabels _label)
    {
        int target = Array.IndexOf(screens, _label);
        while (currentIndex < target)
        {
            CompleteCurrentScreen();
        }
    }

    /// <summary>
    /// True once _label has been completed; None always counts as passed.
    /// </summary>
    public bool HasScreenBeenPassed(FTUE_Consts.ScreenLabels _label)
    {
        return _label == FTUE_Consts.ScreenLabels.None || Array.IndexOf(screens, _label) < currentIndex;
    }

    /// <summary>
    /// True once the screen of that name has been completed, or, with _includeCurrent, is the
    /// current one. False for a name that is no screen.
    /// </summary>
    public bool HasScreenAlreadyBeenShown(string _screenName, bool _includeCurrent)
    {
        FTUE_Consts.ScreenLabels label;
        if (!Enum.TryParse(_screenName, out label))
        {
            Debug.LogWarning("No tutorial screen named '" + _screenName + "'");
            return false;
        }

        int index = Array.IndexOf(screens, label);
        return index < currentIndex || (_includeCurrent && index == currentIndex);
    }

    /// <summary>
    /// Shows the tutorial panel while the tutorial is not done. The landscape calls this once it
    /// has started, as the tutorial's screens point at the world.
    /// </summary>
    public void CheckStartNextChapter()
    {
        if (!IsFTUECompleted && PanelManager.Instance != null && !PanelManager.Instance.IsScreenEnabled(PanelID.FTUE))
        {
            PanelManager.Instance.EnableScreen(PanelID.FTUE);
        }
    }

    /// <summary>
    /// Finishes the whole tutorial at once; with _markOnServer the server marks it done too.
    /// </summary>
    public void CompleteAllChapters(bool _markOnServer)
    {
        if (IsFTUECompleted)
        {
            return;
        }

        currentIndex = screens.Length;
        RefreshCurrentScreen();
        PlayerDataManager.HatchPlayerData.ftueData.allComplete = true;
        if (_markOnServer)
        {
            GameMaster.PlayFabManager.MarkAllFTUEComplete(null, null);
        }
        TutorialCompleted();
    }

    private void CompleteCurrentScreen()
    {
        string bookmark = CurrentScreen.screenLabel.ToString();
        PlayerDataManager.HatchPlayerData.ftueData.bookmarks.Add(bookmark);
        PlayFabManager.AddEvent(new PlayFabEvent_FTUEBookmarkComplete(bookmark));

        currentIndex++;
        RefreshCurrentScreen();
        if (IsFTUECompleted)
        {
            TutorialCompleted();
        }
    }

    private void TutorialCompleted()
    {
        if (GameMaster.SwrveManager != null)
        {
            GameMaster.SwrveManager.SwrveEvent(SwrveManager.SwrveEvents.FTUE_Complete);
        }
        if (PanelManager.Instance != null && PanelManager.Instance.IsScreenEnabled(PanelID.FTUE))
        {
            PanelManager.Instance.DisableScreen(PanelID.FTUE);
        }
    }

    private void RefreshCurrentScreen()
    {
        CurrentScreen = IsFTUECompleted ? null
            : Array.Find(shownScreens, s => s.screenLabel == screens[currentIndex]) ?? new FTUEScreen() { screenLabel = screens[currentIndex] };
        foreach (FTUEScreen screen in shownScreens)
        {
            screen.screenObject.SetActive(screen == CurrentScreen);
        }
    }

    private static FTUE_Consts.ScreenLabels[] GetScreens()
    {
        FTUE_Consts.ScreenLabels[] labels = (FTUE_Consts.ScreenLabels[])Enum.GetValues(typeof(FTUE_Consts.ScreenLabels));
        // Values come sorted; None, the first, is no screen.
        return labels[1..];
    }
}
