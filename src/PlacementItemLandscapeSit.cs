/*
 * Landscape interactive item with the Idle interaction that returns the same idle animation value
 * for both its entry and its exit.
 */
using UnityEngine;

public class PlacementItemLandscapeSit : PlacementItemLandscapeInteractive
{

    public override PlacementItem.InteractionType Interaction { get { return PlacementItem.InteractionType.Idle; } }

    protected override int MyActionsEntryAnim
    {
        get
        {
            return idle;
        }
    }

    protected override int MyActionsExitAnim
    {
        get
        {
            return idle;
        }
    }
}
