// Stand-in for UnityEngine.Random (seeded again by Engine.Reset, so runs repeat).
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random random = new System.Random(0);

		internal static void Reseed()
		{
			random = new System.Random(0);
		}

		public static int Range(int min, int max)
		{
			return max <= min ? min : random.Next(min, max);
		}

		public static float Range(float min, float max)
		{
			return min + (float)random.NextDouble() * (max - min);
		}
	}
}
