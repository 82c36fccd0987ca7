// Stand-in for UnityEngine's Random: Range (float inclusive, int exclusive) and value.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        /// <summary>
        /// NextDouble stays below 1, so value never reaches 1 and Range(float) never reaches its
        /// maximum here, unlike Unity, where both ends are inclusive.
        /// </summary>
        public static float value => (float)rng.NextDouble();

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            return minInclusive < maxExclusive ? rng.Next(minInclusive, maxExclusive) : rng.Next(maxExclusive + 1, minInclusive + 1);
        }

        public static void InitState(int seed) => rng = new System.Random(seed);
    }
}
