/// <summary>
/// Lets the tutorial's scene components reach the game's FTUEManager.
/// </summary>
public static class FTUEProjectLinker
{
    public static FTUEManager FTUEManager { get { return GameMaster.FTUEManager; } }
}
