// Stand-in for the Unity engine (UnityEngine.UI): Slider, its value kept. Draws nothing.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [SerializeField] private float m_Value;

        /// <summary>Clamped to the slider's range, 0..1 (Unity's default; the game sets only
        /// normalised values).</summary>
        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }
}
