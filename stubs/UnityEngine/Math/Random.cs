// Stand-in for the Unity engine (UnityEngine.Random): one shared, seedable xorshift128 generator.
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static uint s0, s1, s2, s3;

		static Random()
		{
			InitState(Environment.TickCount);
		}

		/// <summary>Restarts the sequence from the given seed; the same seed gives the same numbers.</summary>
		public static void InitState(int seed)
		{
			s0 = (uint)seed;
			s1 = s0 * 1812433253u + 1u;
			s2 = s1 * 1812433253u + 1u;
			s3 = s2 * 1812433253u + 1u;
		}

		private static uint NextUInt()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1;
			s1 = s2;
			s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		/// <summary>A number in [0, 1], both ends included.</summary>
		public static float value { get { return (NextUInt() & 0x7FFFFFu) / 8388607f; } }

		/// <summary>A float in [min, max], both ends included.</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		/// <summary>An int from min up to but not including max; min when they are equal.</summary>
		public static int Range(int min, int max)
		{
			if (min < max) return (int)(min + (long)(NextUInt() % (ulong)((long)max - min)));
			if (min > max) return (int)(min - (long)(NextUInt() % (ulong)((long)min - max)));
			return min;
		}

		/// <summary>A point inside or on the circle of radius 1 around the origin, spread evenly.</summary>
		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = value * Mathf.PI * 2f;
				float radius = (float)Math.Sqrt(value);
				return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
			}
		}
	}
}
