// Stand-in for the game engine: the engine's random numbers, seeded from the clock unless the
// host seeds it (Host.Reset, for the tests).
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Rng = new System.Random((int)DateTime.Now.Ticks);

		internal static void InitState(int seed)
		{
			s_Rng = new System.Random(seed);
		}

		// 0..1, both ends included.
		public static float value
		{
			get { return (float)(s_Rng.Next() / (double)(int.MaxValue - 1)); }
		}

		// min..max, both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min up to but not including max; min when they are equal. With min above max it counts
		// down from min, max excluded, as the engine does.
		public static int Range(int min, int max)
		{
			if (min < max)
			{
				return s_Rng.Next(min, max);
			}
			if (min > max)
			{
				return min - (int)(s_Rng.NextInt64((long)min - max));
			}
			return min;
		}
	}
}
