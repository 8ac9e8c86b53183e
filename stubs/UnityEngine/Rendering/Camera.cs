// Stand-in for the Unity engine (UnityEngine): Camera (screen/world maths from its transform, plain settings) and DepthTextureMode. Draws nothing.

using System;

namespace UnityEngine
{
    [Flags]
    public enum DepthTextureMode { None = 0, Depth = 1 }

    /// <summary>
    /// Looks along its transform's forward (+z). Screen points are pixels from the bottom left of
    /// a pixelWidth x pixelHeight screen (the target texture's size, else Screen's); viewport points
    /// go 0..1; z is the distance in front of the camera. Render draws nothing.
    /// </summary>
    public class Camera : Behaviour
    {
        const float nearClipPlane = 0.3f;
        float? aspectSet;

        /// <summary>The first enabled camera on an active object (objects have no tags here).</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled)
                        return c;
                return null;
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        /// <summary>pixelWidth / pixelHeight unless set.</summary>
        public float aspect
        {
            get => aspectSet ?? (float)pixelWidth / pixelHeight;
            set => aspectSet = value;
        }

        public void Render() { }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfSize(local.z);
            return new Vector3(0.5f + local.x / (2f * half.x), 0.5f + local.y / (2f * half.y), local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfSize(position.z);
            Vector3 local = new Vector3((position.x / pixelWidth - 0.5f) * 2f * half.x, (position.y / pixelHeight - 0.5f) * 2f * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>From the near plane through the screen point (straight ahead when orthographic).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            if (orthographic)
                return new Ray(near, transform.rotation * Vector3.forward);
            return new Ray(near, near - transform.position);
        }

        /// <summary>Half the width and height of the view at this distance in front.</summary>
        Vector2 HalfSize(float distance)
        {
            float h = orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
            return new Vector2(h * aspect, h);
        }
    }
}
