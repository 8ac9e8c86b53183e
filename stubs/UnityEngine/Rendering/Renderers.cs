// Stand-in for the Unity engine (UnityEngine): renderers keeping their materials and settings (Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, TrailRenderer). Draw nothing.

namespace UnityEngine
{
    public class Renderer : Component
    {
        [System.NonSerialized] Material instance;   // a clone makes its own copy again

        public Material sharedMaterial { get; set; }

        /// <summary>As in Unity: the first read makes this renderer its own copy of the shared material (a blank one if it has none) and uses that from then on.</summary>
        public Material material
        {
            get
            {
                if (instance == null || sharedMaterial != instance)
                {
                    instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                    sharedMaterial = instance;
                }
                return instance;
            }
            set { sharedMaterial = value; instance = value; }
        }

        /// <summary>A unit box through the transform (a sprite renderer uses its sprite's box).</summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBox;
                Vector3 s = transform.lossyScale;
                Vector3 size = Vector3.Scale(local.size, s);
                return new Bounds(transform.position + Vector3.Scale(local.center, s), new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
            }
        }

        internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.one);
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        internal override Bounds LocalBox => sprite != null ? sprite.bounds : new Bounds(Vector3.zero, Vector3.zero);
    }

    public class TrailRenderer : Renderer
    {
        public bool emitting { get; set; } = true;

        /// <summary>No trail points to clear.</summary>
        public void Clear() { }
    }
}
