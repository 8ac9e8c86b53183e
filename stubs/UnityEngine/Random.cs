// Stand-in for the Unity engine (UnityEngine): the Random helpers, on System.Random. Draws nothing.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        /// <summary>Restarts the sequence from a seed, so the same calls give the same numbers (for tests).</summary>
        public static void InitState(int seed) { rng = new System.Random(seed); }

        /// <summary>A whole number from min up to but not including max; min when they are equal.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return rng.Next(minInclusive, maxExclusive);
            if (minInclusive == maxExclusive) return minInclusive;
            // Reversed bounds: a value in (max, min], never max.
            return minInclusive - rng.Next(minInclusive - maxExclusive);
        }

        /// <summary>A number from min to max, both included.</summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * Value01();

        /// <summary>A random point on the sphere of radius 1.</summary>
        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                double phi = rng.NextDouble() * 2.0 * Math.PI;
                float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(r * (float)Math.Cos(phi), r * (float)Math.Sin(phi), z);
            }
        }

        /// <summary>A random point inside the circle of radius 1.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                double phi = rng.NextDouble() * 2.0 * Math.PI;
                float r = (float)Math.Sqrt(Value01());
                return new Vector2(r * (float)Math.Cos(phi), r * (float)Math.Sin(phi));
            }
        }

        // Uniform in [0, 1], both ends included.
        private static float Value01() => rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);
    }
}
