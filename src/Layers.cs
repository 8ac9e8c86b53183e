/// <summary>
/// Physics layer numbers (0 to 31): (int)Layers.X is a GameObject layer and 1 &lt;&lt; (int)Layers.X
/// its raycast mask. Numbers the scripts use as literals stay clear: 9 is the landscape surface
/// (PlacementItem's default target), 11 the selectable items, 16 the flyouts.
/// </summary>
public enum Layers
{
    Default = 0,
    Interior_Location_Floor = 10,
    Interior_Location_Wall = 12,
    Interior_Location_Stackable = 13,
    /// <summary>
    /// Houses: tapped through InputManager's item mask and the target of a pet being moved
    /// (PlacementItemLandscapeHatchimal's mask).
    /// </summary>
    Landscape_Selectable = 14,
    Interior_Hatchimal_Bedding = 15,
    /// <summary>
    /// The layer the portrait camera draws, as Portrait3D's mannequin (layer 18).
    /// </summary>
    Portrait3D = 18,
}
