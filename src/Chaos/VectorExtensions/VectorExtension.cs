/*
 * Extension methods that add random offsets to Unity vectors, either inside a square or inside a
 * ring, using UnityEngine.Random.
 */
using System;
using UnityEngine;

namespace Chaos.VectorExtensions
{
    public static class VectorExtension
    {
        /// <summary>
        /// A positive radius selects the ring: range is reused as a random angle in [0, 2π] and the
        /// distance is taken from [minRadius, radius]. For example, radius 3 gives an offset of
        /// length 1 to 3. Otherwise each axis moves by up to ±range. vec is a value copy, so only
        /// the returned vector changes.
        /// </summary>
        public static Vector2 Randomize(this Vector2 vec, float range = 1f, float radius = -1f, float minRadius = 1f)
        {
            if (radius > 0)
            {
                range = UnityEngine.Random.Range(0f, 2 * Mathf.PI);
                radius = UnityEngine.Random.Range(minRadius, radius);
                vec.x += Mathf.Cos(range) * radius;
                vec.y += Mathf.Sin(range) * radius;
            }
            else
            {
                vec.x += UnityEngine.Random.Range(-range, range);
                vec.y += UnityEngine.Random.Range(-range, range);
            }


            return vec;
        }
        public static Vector3 Randomize(this Vector3 vec, float range = 1f, float radius = -1f, float minRadius = 1f)
        {
            // The Vector2 result is converted back to a Vector3 with z set to 0.
            return Randomize((Vector2)vec, range, radius, minRadius);
        }
        public static Vector2 GetRandom(this Vector2 vec, float range = 1f)
        {
            // Each component is drawn on its own from [-range, range].
            return new Vector2(UnityEngine.Random.Range(-range, range), UnityEngine.Random.Range(-range, range));
        }
    }
}
