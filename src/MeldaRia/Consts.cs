/*
 * Shared read-only copies of common Unity vectors, a quaternion and two float values, plus a
 * cached one-second WaitForSeconds for coroutines to yield.
 */
using UnityEngine;

namespace MeldaRia
{
    public class Consts
    {
        public static readonly Vector3 Vec3Zero = Vector3.zero;
        public static readonly Vector3 Vec3One = Vector3.one;
        public static readonly Vector3 Vec3Up = Vector3.up;
        public static readonly Vector3 Vec3Right = Vector3.right;
        public static readonly Vector3 Vec3Forward = Vector3.forward;
        public static readonly Vector3 Vec3Back = Vector3.back;

        public static readonly Vector2 Vec2Zero = Vector2.zero;

        public static readonly Quaternion identity = Quaternion.identity;

        public const float Half = 0.5f;
        public const float One = 1f;

        /// <summary>
        /// One instance is created once and can be yielded by any number of coroutines, with no new
        /// allocation per wait.
        /// </summary>
        public static readonly WaitForSeconds oneSecond = new WaitForSeconds(1f);
    }
}
