// Stand-in for the Unity engine (UnityEngine): the Ray value type. Draws nothing.

namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get => m_Origin; set => m_Origin = value; }
        /// <summary>Always of length 1: a value set is normalized (so scaling it changes nothing), as in Unity.</summary>
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
    }
}
