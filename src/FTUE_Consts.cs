public static class FTUE_Consts
{
    /// <summary>
    /// The first-run tutorial's screens in the order the player meets them; FTUEManager walks them
    /// in value order. None (0) is no screen: it counts as passed from the start.
    /// </summary>
    public enum ScreenLabels
    {
        None = 0,
        WaitForLoadingScreen = 1,
        ScanningFirstCode = 2,
        HatchingFirstEgg = 3,
        WaitForCustomiseClose = 4,
        PlacingHouse = 5,
        HouseBuilt = 6,
        SelectHouse = 7,
        DragHatchimalIntoHouse = 8,
        WaitForCoreLoopDismiss = 9,
        WaitForGoalSelection = 10,
        PlacingOutdoorDecor = 11,
        GoalCompletePopup = 12,
        WaitForMinigameSelect_Open = 13,
        WaitForMinigameSelect_ChooseGame = 14,
        WaitForMinigame_Play = 15,
        WaitForMinigame_Close = 16,
        WaitForMinigameSelect_Close = 17,
    }
}
