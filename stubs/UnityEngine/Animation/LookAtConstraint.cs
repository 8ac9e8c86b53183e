// Stand-in for the Unity engine (UnityEngine.Animations): LookAtConstraint keeping its sources, and ConstraintSource. Turns nothing.

using System.Collections.Generic;

namespace UnityEngine.Animations
{
    /// <summary>
    /// Sources are only stored and nothing turns, unlike Unity, which aims the constrained object
    /// at them.
    /// </summary>
    public struct ConstraintSource
    {
        public Transform sourceTransform { get; set; }
        public float weight { get; set; }
    }

    public class LookAtConstraint : Behaviour
    {
        readonly List<ConstraintSource> sources = new List<ConstraintSource>();

        public int sourceCount => sources.Count;

        public int AddSource(ConstraintSource source)
        {
            sources.Add(source);
            return sources.Count - 1;
        }

        public void SetSource(int index, ConstraintSource source) { sources[index] = source; }
    }
}
