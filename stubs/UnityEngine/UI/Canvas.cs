// Stand-in for the Unity engine (UnityEngine): Canvas and CanvasGroup, their settings kept as values. Draws nothing.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        [SerializeField] private Camera m_Camera;

        /// <summary>The camera of a screen-space camera canvas; null for an overlay canvas.</summary>
        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }
}
