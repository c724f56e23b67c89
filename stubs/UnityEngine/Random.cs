// Stand-in for the engine's UnityEngine.Random (headless, only the members the game calls).
namespace UnityEngine
{
	// One seeded generator; setting the seed re-creates it, so a run repeats from the same seed.
	public static class Random
	{
		static int currentSeed;
		static System.Random rng = new System.Random(0);

		public static void InitState(int seed)
		{
			currentSeed = seed;
			rng = new System.Random(seed);
		}

		[System.Obsolete("Use Random.InitState instead.")]
		public static int seed
		{
			get
			{
				return currentSeed;
			}
			set
			{
				InitState(value);
			}
		}

		// In [0, 1], both ends included.
		public static float value => rng.Next(0, 0x1000001) / (float)0x1000000;

		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive < maxExclusive)
				return rng.Next(minInclusive, maxExclusive);
			if (minInclusive > maxExclusive)
				return rng.Next(maxExclusive + 1, minInclusive + 1);
			return minInclusive;
		}
	}
}
