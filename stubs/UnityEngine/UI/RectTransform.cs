// Stand-in for the Unity engine (UnityEngine): RectTransform and RectTransformUtility, rect maths on plain values. Draws nothing.
namespace UnityEngine
{
    /// <summary>
    /// A Transform with a rectangle. anchoredPosition is the pivot's position relative to the
    /// anchor reference point in the parent's rect, kept in localPosition as in Unity; rect is
    /// computed from sizeDelta, the anchors, the pivot and the parent's rect. No layout runs.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 reference = AnchorReference();
                Vector3 p = localPosition;
                return new Vector2(p.x - reference.x, p.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference();
                localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
            }
        }

        /// <summary>Changing an anchor keeps anchoredPosition and sizeDelta, as in Unity.</summary>
        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { Vector2 kept = anchoredPosition; m_AnchorMin = value; anchoredPosition = kept; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { Vector2 kept = anchoredPosition; m_AnchorMax = value; anchoredPosition = kept; }
        }

        /// <summary>The size minus the size the anchors span in the parent (the size itself when the
        /// anchors meet). A root canvas's sizeDelta is its size in canvas units.</summary>
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        /// <summary>The rectangle in local space, its origin at the pivot.</summary>
        public Rect rect
        {
            get
            {
                Vector2 parentSize = ParentRectSize();
                float w = m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * parentSize.x;
                float h = m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * parentSize.y;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        private Vector2 ParentRectSize()
        {
            RectTransform p = parent as RectTransform;
            if (p == null)
                return Vector2.zero;
            Rect r = p.rect;
            return new Vector2(r.width, r.height);
        }

        // The point the anchors and pivot give in the parent's local space; zero without a
        // RectTransform parent, where anchoredPosition is localPosition.
        private Vector2 AnchorReference()
        {
            RectTransform p = parent as RectTransform;
            if (p == null)
                return Vector2.zero;
            Rect r = p.rect;
            float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
            float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
            return new Vector2(r.x + ax * r.width, r.y + ay * r.height);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Casts the screen point onto the rect's plane and gives it in the rect's local space.
        /// With no camera (an overlay canvas) screen pixels are world units, as in Unity. Returns
        /// false when the plane is not hit.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 origin;
            Vector3 direction;
            if (cam != null)
            {
                Ray ray = cam.ScreenPointToRay(screenPoint);
                origin = ray.origin;
                direction = ray.direction;
            }
            else
            {
                origin = new Vector3(screenPoint.x, screenPoint.y, -100f);
                direction = Vector3.forward;
            }

            Vector3 normal = rect.rotation * Vector3.back;
            float along = Vector3.Dot(direction, normal);
            if (Mathf.Abs(along) < 1e-6f)
                return false;
            float enter = Vector3.Dot(rect.position - origin, normal) / along;
            if (enter <= 0f)
                return false;

            localPoint = rect.InverseTransformPoint(origin + direction * enter);
            return true;
        }
    }
}
