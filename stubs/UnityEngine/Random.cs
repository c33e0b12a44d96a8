// Stand-in for UnityEngine: Random, deterministic (fixed seed, reseeded by Reset).
namespace UnityEngine
{
    public static class Random
    {
        private const int Steps = 1 << 24;
        private static System.Random rng = new System.Random(0);

        internal static void Reset()
        {
            rng = new System.Random(0);
        }

        // Uniform in [0, 1], both ends included.
        public static float value
        {
            get { return rng.Next(0, Steps + 1) / (float)Steps; }
        }

        // Float range: both ends included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // Int range: max excluded (min returned when equal; if min > max the result lies in (max, min]).
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return (int)(min + rng.NextInt64((long)max - min));
            }
            if (min > max)
            {
                return (int)(min - rng.NextInt64((long)min - max));
            }
            return min;
        }
    }
}
