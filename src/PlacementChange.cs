/// <summary>
/// One entry of PlacementManager's list of item changes, which is cleared once the world has been
/// flushed to PlayFab. The changes themselves go out as events (OnItemModified), so an entry
/// carries nothing yet.
/// </summary>
public class PlacementChange
{
}
