// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using System;

namespace UnityEngine
{
	// One shared generator, seeded from the clock and reseeded by InitState or seed.
	public static class Random
	{
		static System.Random generator;
		static int currentSeed;

		static Random()
		{
			InitState(Environment.TickCount);
		}

		public static void InitState(int seed)
		{
			currentSeed = seed;
			generator = new System.Random(seed);
		}

		public static int seed
		{
			get { return currentSeed; }
			set { InitState(value); }
		}

		// In [0, 1], both ends included.
		public static float value
		{
			get { return generator.Next(0, (1 << 24) + 1) / (float)(1 << 24); }
		}

		// min included, max excluded; with max < min the result is in (max, min].
		public static int Range(int min, int max)
		{
			if (min < max)
			{
				return min + generator.Next(max - min);
			}
			if (min > max)
			{
				return min - generator.Next(min - max);
			}
			return min;
		}

		// Both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				double a = generator.NextDouble() * Math.PI * 2.0;
				double r = Math.Sqrt(generator.NextDouble());
				return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r));
			}
		}
	}
}
