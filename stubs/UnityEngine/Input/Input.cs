// Stand-in for the Unity engine (UnityEngine): Input (touch, mouse, keys, acceleration) as state the host sets, with Touch and KeyCode. Reads no device.

using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Escape = 27 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
    }

    /// <summary>
    /// What the host set, read by the game. The host calls SetTouches / SetMouse / SetKey /
    /// SetAcceleration between frames; presses and releases show in GetMouseButtonDown/Up and
    /// GetKeyDown during the next frame only. As on a phone, the first touch also acts as mouse
    /// button 0 at the touch's position. Each frame, before Update, a press of button 0 also casts
    /// a ray through the pointer from Camera.main (then from the other cameras, until one hits) and
    /// calls OnMouseDown on the scripts of the collider hit, and OnMouseUp on the same scripts at
    /// the release, wherever the pointer is then.
    /// </summary>
    public static class Input
    {
        static Touch[] touchList = new Touch[0];
        static Vector3 mousePos;
        static bool mouseHeld;
        static bool pendingDown, pendingUp, frameDown, frameUp;
        static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        static HashSet<KeyCode> frameKeys = new HashSet<KeyCode>();
        static GameObject mouseTarget;

        static Input() { EngineHost.BeforeUpdate += OnBeforeUpdate; }

        public static Vector3 acceleration { get; private set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount => touchList.Length;
        public static Touch GetTouch(int index) => touchList[index];

        /// <summary>The mouse, or the first touch (kept after it ends, as on a phone).</summary>
        public static Vector3 mousePosition => mousePos;

        /// <summary>Only button 0 (the primary button or the first touch) is ever held.</summary>
        public static bool GetMouseButton(int button) => button == 0 && (Button0Held || frameDown);
        public static bool GetMouseButtonDown(int button) => button == 0 && frameDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && frameUp;
        public static bool GetKeyDown(KeyCode key) => frameKeys.Contains(key);

        // ---- The host's side ----

        /// <summary>Sets the touches on the screen now (none: no touch).</summary>
        public static void SetTouches(params Touch[] touches)
        {
            bool was = Button0Held;
            touchList = touches ?? new Touch[0];
            if (touchList.Length > 0)
                mousePos = touchList[0].position;
            Edge(was);
        }

        /// <summary>Sets the mouse pointer (screen pixels) and whether button 0 is held.</summary>
        public static void SetMouse(Vector3 position, bool held)
        {
            bool was = Button0Held;
            mousePos = position;
            mouseHeld = held;
            Edge(was);
        }

        public static void SetKey(KeyCode key, bool held)
        {
            if (held && keysHeld.Add(key))
                pendingKeys.Add(key);
            else if (!held)
                keysHeld.Remove(key);
        }

        /// <summary>The device's tilt, in g (x: left/right).</summary>
        public static void SetAcceleration(Vector3 value) { acceleration = value; }

        // ---- Per frame ----

        static bool Button0Held => mouseHeld || touchList.Length > 0;

        static void Edge(bool was)
        {
            if (!was && Button0Held) pendingDown = true;
            if (was && !Button0Held) pendingUp = true;
        }

        static void OnBeforeUpdate()
        {
            frameDown = pendingDown;
            frameUp = pendingUp;
            pendingDown = pendingUp = false;
            frameKeys = new HashSet<KeyCode>(pendingKeys);
            pendingKeys.Clear();

            if (frameDown)
            {
                mouseTarget = null;
                List<Camera> cameras = new List<Camera> { Camera.main };
                cameras.AddRange(Object.FindObjectsOfType<Camera>());
                foreach (Camera cam in cameras)
                {
                    if (cam == null || !cam.isActiveAndEnabled)
                        continue;
                    if (Physics.Raycast(cam.ScreenPointToRay(mousePosition), out RaycastHit hit, float.PositiveInfinity, Physics.DefaultRaycastLayers))
                    {
                        mouseTarget = hit.collider.gameObject;
                        ScriptMessage.Send(mouseTarget, "OnMouseDown", null);
                        break;
                    }
                }
            }
            if (frameUp && mouseTarget != null)
            {
                GameObject target = mouseTarget;
                mouseTarget = null;
                ScriptMessage.Send(target, "OnMouseUp", null);
            }
        }
    }
}
