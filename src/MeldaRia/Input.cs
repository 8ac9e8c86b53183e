using UnityEngine;

namespace MeldaRia
{
    /// <summary>
    /// One way to read a finger or the mouse. The engine reports the first touch as mouse button 0
    /// at the touch's position, so a single touch and the mouse read the same.
    /// </summary>
    public static class Input
    {
        public static bool JustTouchedDown()
        {
            return UnityEngine.Input.GetMouseButtonDown(0);
        }

        public static bool JustTouchedUp()
        {
            return UnityEngine.Input.GetMouseButtonUp(0);
        }

        /// <summary>
        /// The screen position of the first touch (or the mouse) while it is down, pressed or
        /// released this frame; false, with the last known position, otherwise.
        /// </summary>
        public static bool GetTouchPosition(out Vector3 _position)
        {
            _position = UnityEngine.Input.mousePosition;
            return UnityEngine.Input.GetMouseButton(0) || UnityEngine.Input.GetMouseButtonUp(0);
        }

        /// <summary>
        /// Fingers on the screen, or 1 while the mouse button is held.
        /// </summary>
        public static int GetTouchCount()
        {
            if (UnityEngine.Input.touchCount > 0)
            {
                return UnityEngine.Input.touchCount;
            }
            return UnityEngine.Input.GetMouseButton(0) ? 1 : 0;
        }
    }
}
