// Stand-in for the Substance procedural material renderer (Substance.Game): SubstanceGraph, one graph and its output material. Renders nothing.
using UnityEngine;

namespace Substance.Game
{
    public class SubstanceGraph : UnityEngine.Object
    {
        public Material material;

        public void SetInputInt(string input, int value)
        {
        }

        public void SetInputTexture(string input, Texture2D value)
        {
        }

        public void SetInputColor(string input, Color value)
        {
        }

        public void QueueForRender()
        {
        }
    }
}
