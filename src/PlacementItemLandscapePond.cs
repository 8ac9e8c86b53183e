/*
 * Landscape interactive item whose interaction is Dive, supplying diveEntry and diveExit as its
 * entry and exit animation values.
 */
using UnityEngine;

public class PlacementItemLandscapePond : PlacementItemLandscapeInteractive
{
    public override PlacementItem.InteractionType Interaction { get { return PlacementItem.InteractionType.Dive; } }

    protected override int MyActionsEntryAnim
    {
        get
        {
            return diveEntry;
        }
    }

    protected override int MyActionsExitAnim
    {
        get
        {
            return diveExit;
        }
    }
}
