using UnityEngine;

/// <summary>
/// Recognises horizontal swipes: a touch that ends at least minSwipeFraction of the screen width
/// to the left or right of where it began, moving more across than up or down.
/// </summary>
public class TouchGestures : MonoBehaviour
{
    public enum GestureTypes
    {
        None,
        /// <summary>The finger moved right to left.</summary>
        SwipeLeft,
        /// <summary>The finger moved left to right.</summary>
        SwipeRight
    }

    [SerializeField] private float minSwipeFraction = 0.1f;

    private Vector3 touchStart;

    private void Update()
    {
        if (MeldaRia.Input.JustTouchedDown())
        {
            MeldaRia.Input.GetTouchPosition(out touchStart);
        }
    }

    /// <summary>
    /// The swipe that ended this frame, or None. A touch that begins and ends in the same frame is
    /// a tap, not a swipe.
    /// </summary>
    public GestureTypes GetGesture()
    {
        if (!MeldaRia.Input.JustTouchedUp() || MeldaRia.Input.JustTouchedDown())
        {
            return GestureTypes.None;
        }

        Vector3 touchEnd;
        MeldaRia.Input.GetTouchPosition(out touchEnd);
        Vector3 delta = touchEnd - touchStart;
        if (Mathf.Abs(delta.x) < minSwipeFraction * Screen.width || Mathf.Abs(delta.x) <= Mathf.Abs(delta.y))
        {
            return GestureTypes.None;
        }
        return delta.x < 0f ? GestureTypes.SwipeLeft : GestureTypes.SwipeRight;
    }
}
