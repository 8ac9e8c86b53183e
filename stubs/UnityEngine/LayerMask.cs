// Stand-in for the Unity engine (UnityEngine): the LayerMask value type (a bit per layer). Draws nothing.

namespace UnityEngine
{
    public struct LayerMask
    {
        private int m_Mask;

        /// <summary>The bits: layer n is in the mask when bit (1 &lt;&lt; n) is set.</summary>
        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        /// <summary>Unity's built-in layer names; a name not among them gives -1.</summary>
        public static int NameToLayer(string layerName)
        {
            return System.Array.IndexOf(new[] { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" }, layerName);
        }
    }
}
