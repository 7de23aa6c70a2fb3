// Stand-in for Unity's Random: a seeded generator (the seed is reset by Engine.Reset, so runs repeat).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Rng = new System.Random(0);

        public static void InitState(int seed)
        {
            s_Rng = new System.Random(seed);
        }

        // [min, max) for ints, as Unity.
        public static int Range(int min, int max)
        {
            return max <= min ? min : s_Rng.Next(min, max);
        }

        // [min, max] for floats.
        public static float Range(float min, float max)
        {
            return min + (float)s_Rng.NextDouble() * (max - min);
        }
    }
}
