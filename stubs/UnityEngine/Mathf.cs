// Stand-in for the Unity engine (UnityEngine): the Mathf helpers. Draws nothing.
using System;

namespace UnityEngine
{
    public struct Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Log(float f, float p) => (float)Math.Log(f, p);

        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int value) => Math.Abs(value);

        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;

        public static float Ceil(float f) => (float)Math.Ceiling(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        /// <summary>Rounds half to even, as Unity does (2.5 gives 2).</summary>
        public static int RoundToInt(float f) => (int)Math.Round(f);

        public static float Clamp(float value, float min, float max)
        {
            if (value < min) value = min;
            else if (value > max) value = max;
            return value;
        }

        public static int Clamp(int value, int min, int max)
        {
            if (value < min) value = min;
            else if (value > max) value = max;
            return value;
        }

        public static float Clamp01(float value) => value < 0f ? 0f : (value > 1f ? 1f : value);

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;

        /// <summary>t wrapped into [0, length).</summary>
        private static float Repeat(float t, float length) => Clamp(t - (float)Math.Floor(t / length) * length, 0f, length);

        /// <summary>Goes 0 to length and back as t grows.</summary>
        public static float PingPong(float t, float length)
        {
            t = Repeat(t, length * 2f);
            return length - Math.Abs(t - length);
        }

        /// <summary>Eases current towards target as a critically damped spring over about smoothTime seconds, using Time.deltaTime.</summary>
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
        {
            float deltaTime = Time.deltaTime;
            smoothTime = Math.Max(0.0001f, smoothTime);
            float omega = 2f / smoothTime;
            float k = omega * deltaTime;
            float decay = 1f / (1f + k + 0.48f * k * k + 0.235f * k * k * k);
            float offset = current - target;
            float step = (currentVelocity + omega * offset) * deltaTime;
            currentVelocity = (currentVelocity - omega * step) * decay;
            float result = target + (offset + step) * decay;
            // Never overshoot the target.
            if ((target - current > 0f) == (result > target))
            {
                result = target;
                currentVelocity = 0f;
            }
            return result;
        }

        private static int[] perm;

        /// <summary>2D gradient noise in [0, 1], smooth in x and y; the same inputs always give the same value.</summary>
        public static float PerlinNoise(float x, float y)
        {
            // The values come from a seeded shuffle of this stub's own, so they differ from
            // Unity's for the same x and y. Unity's noise may also fall slightly below 0 or above
            // 1, which the clamp below rules out here.
            if (perm == null)
            {
                int[] p = new int[256];
                for (int i = 0; i < 256; i++) p[i] = i;
                System.Random rng = new System.Random(1234);
                for (int i = 255; i > 0; i--)
                {
                    int j = rng.Next(i + 1);
                    int t = p[i]; p[i] = p[j]; p[j] = t;
                }
                int[] table = new int[512];
                for (int i = 0; i < 512; i++) table[i] = p[i & 255];
                perm = table;
            }
            int xi = (int)Math.Floor(x) & 255, yi = (int)Math.Floor(y) & 255;
            float xf = x - (float)Math.Floor(x), yf = y - (float)Math.Floor(y);
            float u = Fade(xf), v = Fade(yf);
            float n00 = Grad(perm[perm[xi] + yi], xf, yf);
            float n10 = Grad(perm[perm[xi + 1] + yi], xf - 1f, yf);
            float n01 = Grad(perm[perm[xi] + yi + 1], xf, yf - 1f);
            float n11 = Grad(perm[perm[xi + 1] + yi + 1], xf - 1f, yf - 1f);
            float n = LerpUnclamped(LerpUnclamped(n00, n10, u), LerpUnclamped(n01, n11, u), v);
            // n lies within +-sqrt(2)/2 for unit gradients.
            return Clamp01(0.5f + n * 0.70710678f);
        }

        private static float Fade(float t) => t * t * t * (t * (t * 6f - 15f) + 10f);

        private static float Grad(int hash, float x, float y)
        {
            double angle = (hash & 7) * Math.PI / 4.0;
            return (float)(Math.Cos(angle) * x + Math.Sin(angle) * y);
        }
    }
}
