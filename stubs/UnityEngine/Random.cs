// Stand-in for UnityEngine.Random: pseudo-random numbers.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random();

        // Seeds the generator: the numbers that follow are the same for the same seed.
        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        // Float: min and max both inclusive.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // Int: max exclusive (returns min when max <= min).
        public static int Range(int min, int max)
        {
            if (max <= min)
                return min;
            return generator.Next(min, max);
        }

        public static float value
        {
            get { return (float)(generator.Next(0, 16777217) / 16777216.0); }
        }
    }
}
