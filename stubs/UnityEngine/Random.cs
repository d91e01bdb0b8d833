// Stand-in for Unity's engine API (not the engine): a seedable xorshift128 random generator.
using System;

namespace UnityEngine
{
	public static partial class Random
	{
		[Serializable]
		public partial struct State
		{
			internal uint s0, s1, s2, s3;
		}

		static State current = Seeded(Environment.TickCount);

		static State Seeded(int seed)
		{
			var s = new State { s0 = (uint)seed };
			s.s1 = s.s0 * 1812433253u + 1u;
			s.s2 = s.s1 * 1812433253u + 1u;
			s.s3 = s.s2 * 1812433253u + 1u;
			return s;
		}

		public static State state { get => current; set => current = value; }

		public static void InitState(int seed) => current = Seeded(seed);

		static uint Next()
		{
			uint t = current.s0 ^ (current.s0 << 11);
			current.s0 = current.s1;
			current.s1 = current.s2;
			current.s2 = current.s3;
			current.s3 = current.s3 ^ (current.s3 >> 19) ^ t ^ (t >> 8);
			return current.s3;
		}

		// In [0, 1], both ends included.
		public static float value => (Next() & 0x7FFFFF) / (float)0x7FFFFF;

		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

		public static int Range(int minInclusive, int maxExclusive) =>
			maxExclusive > minInclusive ? minInclusive + (int)(Next() % (uint)(maxExclusive - minInclusive))
			: maxExclusive < minInclusive ? maxExclusive + 1 + (int)(Next() % (uint)(minInclusive - maxExclusive))
			: minInclusive;
	}
}
