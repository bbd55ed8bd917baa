// Stand-in for Unity's Random: a seeded xorshift128 generator with Unity's Range rules.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static uint s_x, s_y, s_z, s_w;
		static Random() { InitState(Environment.TickCount); }

		public static void InitState(int seed)
		{
			s_x = (uint)seed; s_y = s_x * 1812433253u + 1u; s_z = s_y * 1812433253u + 1u; s_w = s_z * 1812433253u + 1u;
		}
		static uint Next()
		{
			uint t = s_x ^ (s_x << 11);
			s_x = s_y; s_y = s_z; s_z = s_w;
			return s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
		}
		public static float value { get { return (Next() & 0x7FFFFF) / 8388607f; } }
		public static float Range(float min, float max) { return min + (max - min) * value; }
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (min < max) return min + (int)(Next() % (uint)(max - min));
			return min - (int)(Next() % (uint)(min - max));
		}
	}
}
