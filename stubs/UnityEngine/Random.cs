// Stand-in for Unity's UnityEngine.Random (engine absent): Range(int, int) leaves out max,
// Range(float, float) takes it in; InitState seeds the generator (tests use it for repeatable draws).
namespace UnityEngine
{
	public sealed class Random
	{
		static System.Random generator = new System.Random();

		public static void InitState(int seed) { generator = new System.Random(seed); }


		public static int Range(int min, int max)
		{
			// As in Unity: the top is excluded; an empty range answers min, a reversed one (max, min].
			if (max > min) return generator.Next(min, max);
			return max < min ? generator.Next(max + 1, min + 1) : min;
		}

		public static float Range(float min, float max)
		{
			// The top is reachable: t runs over [0, 1] inclusive.
			float t = (float)(generator.Next(0, 16777217) / 16777216.0);
			return min + (max - min) * t;
		}
	}
}
