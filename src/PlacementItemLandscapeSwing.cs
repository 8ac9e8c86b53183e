/*
 * Landscape interactive item with the Swing interaction, returning swingEntry as its entry
 * animation and swingExit as its exit animation.
 */
using UnityEngine;

public class PlacementItemLandscapeSwing : PlacementItemLandscapeInteractive
{

    public override PlacementItem.InteractionType Interaction { get { return PlacementItem.InteractionType.Swing; } }

    protected override int MyActionsEntryAnim
    {
        get
        {
            return swingEntry;
        }
    }

    protected override int MyActionsExitAnim
    {
        get
        {
            return swingExit;
        }
    }
}
