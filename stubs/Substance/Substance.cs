// Stand-in for the Substance procedural material renderer (Substance.Game): Substance, a set of graphs. Renders nothing.
using System.Collections.Generic;

namespace Substance.Game
{
    public class Substance : UnityEngine.Object
    {
        public List<SubstanceGraph> graphs = new List<SubstanceGraph>();

        public static void RenderSubstancesSync()
        {
        }
    }
}
