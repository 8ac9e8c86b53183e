// Stand-in for the Unity engine (UnityEngine): 3D colliders (Collider, BoxCollider, MeshCollider) as boxes in world space. Draws nothing.

namespace UnityEngine
{
    /// <summary>A collider is tested as the world-space box around its shape (see bounds).</summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>The shape in the object's own space, as a box.</summary>
        internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.one);

        /// <summary>The world-space box around the shape (its eight corners through the transform).</summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBox;
                Vector3 lo = local.min, hi = local.max;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 p = transform.TransformPoint(new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z));
                    min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                    max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
                }
                Bounds b = new Bounds();
                b.center = (min + max) * 0.5f;
                b.size = max - min;
                return b;
            }
        }

        /// <summary>Casts the ray against this collider only (false when it is disabled or the ray starts inside).</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (!enabled)
                return false;
            return RayBox(ray, maxDistance, out hitInfo);
        }

        /// <summary>Slab test of the ray against bounds; the normal is the face entered.</summary>
        internal bool RayBox(Ray ray, float maxDistance, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            Bounds b = bounds;
            Vector3 lo = b.min, hi = b.max, o = ray.origin, d = ray.direction;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, los = { lo.x, lo.y, lo.z }, his = { hi.x, hi.y, hi.z };
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (System.Math.Abs(ds[i]) < 1e-9f)
                {
                    if (os[i] < los[i] || os[i] > his[i])
                        return false;
                    continue;
                }
                float t1 = (los[i] - os[i]) / ds[i], t2 = (his[i] - os[i]) / ds[i];
                float s = -1f;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1f; }
                if (t1 > tMin) { tMin = t1; axis = i; sign = s; }
                if (t2 < tMax) tMax = t2;
            }
            if (axis < 0 || tMin < 0f || tMin > tMax || tMin > maxDistance)
                return false;
            Vector3 normal = Vector3.zero;
            if (axis == 0) normal.x = sign; else if (axis == 1) normal.y = sign; else normal.z = sign;
            hitInfo = new RaycastHit { collider = this, point = ray.origin + ray.direction * tMin, normal = normal, distance = tMin };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds LocalBox => new Bounds(center, size);
    }

    /// <summary>Tested by the box around its mesh's vertices, or a unit box when it has none.</summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        internal override Bounds LocalBox
        {
            get
            {
                Vector3[] v = sharedMesh != null ? sharedMesh.vertices : null;
                if (v == null || v.Length == 0)
                    return base.LocalBox;
                Vector3 min = v[0], max = v[0];
                foreach (Vector3 p in v)
                {
                    min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                    max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }
}
