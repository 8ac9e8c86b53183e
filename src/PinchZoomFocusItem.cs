/*
 * Each frame while pinch zoom is not snapping, asks the placement manager to focus the first item
 * with targetItem's ID, and disables itself once that succeeds so the focus happens only once.
 */
using UnityEngine;

public class PinchZoomFocusItem : MonoBehaviour
{
    [SerializeField] string targetItem;

    private void Update()
    {
        if (!GameMaster.PinchZoom.IsSnapping())
        {
            if (GameMaster.PlacementManager.FocusOnFirstItemWithID(targetItem))
            {
                this.enabled = false;
            }
        }
    }
}
