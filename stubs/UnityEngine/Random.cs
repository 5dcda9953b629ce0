// Stand-in for UnityEngine.Random: seeded pseudo-random numbers.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random();
        private static int seedValue;

        public static int seed
        {
            get { return seedValue; }
            set { InitState(value); }
        }

        public static void InitState(int seed)
        {
            seedValue = seed;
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

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = generator.NextDouble() * Math.PI * 2;
                double radius = Math.Sqrt(generator.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do
                {
                    v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                }
                while (v.sqrMagnitude > 1f);
                return v;
            }
        }

        public static Quaternion rotation
        {
            get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); }
        }
    }
}
