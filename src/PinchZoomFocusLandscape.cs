/*
 * Focuses the camera on the configured landscape when FocusObject is called, casting the placement
 * manager to its landscape variant only in the Outdoor environment and logging a message
 * otherwise.
 */
using UnityEngine;

public class PinchZoomFocusLandscape : MonoBehaviour
{
    [SerializeField] Landscape.LandscapeIDs targetLandscape;

    public void FocusObject()
    {
        if (GameMaster.PlacementManager.CurrentEnvironmentType == EnvironmentTypes.Outdoor)
        {
            ((PlacementManagerLandscape)GameMaster.PlacementManager).FocusOnLandscape(targetLandscape);
        }
        else
        {
            DebugConsole.Log("Can't focus on Landscape with ID '" + targetLandscape + "' as the current EnvironmentTypes is not Outdoor, it is '" + GameMaster.PlacementManager.CurrentEnvironmentType);
        }
    }
}
