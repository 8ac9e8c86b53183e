/// <summary>
/// Something in the world that a tap can select (a placed item, a plot, a roaming pet). The
/// PlacementManager finds it on the tapped object or its parents and calls Selected and
/// Deselected as the selection changes.
/// </summary>
public interface ISelectable
{
    /// <summary>
    /// False refuses the selection; the previous selection is still dropped.
    /// </summary>
    bool CanBeSelected();
    void Selected();
    void Deselected();
}
