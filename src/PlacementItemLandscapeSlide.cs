/*
 * Landscape interactive item with the Slide interaction, returning slideEntry as its entry
 * animation and slidegExit as its exit animation.
 */
using UnityEngine;

public class PlacementItemLandscapeSlide : PlacementItemLandscapeInteractive
{

    public override PlacementItem.InteractionType Interaction { get { return PlacementItem.InteractionType.Slide; } }

    protected override int MyActionsEntryAnim
    {
        get
        {
            return slideEntry;
        }
    }

    protected override int MyActionsExitAnim
    {
        get
        {
            return slidegExit;
        }
    }
}
