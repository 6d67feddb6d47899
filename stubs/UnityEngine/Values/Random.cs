// Stand-in for Unity's Random: a seedable random source (Range, value, unit circle/sphere, rotation).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static int mSeed = Environment.TickCount;
        private static System.Random mSource = new System.Random(mSeed);

        public static int seed
        {
            get => mSeed;
            set => InitState(value);
        }

        /// <summary>
        /// Seeds System.Random, so the same seed yields a different sequence of numbers than
        /// Unity's own generator.
        /// </summary>
        public static void InitState(int seed)
        {
            mSeed = seed;
            mSource = new System.Random(seed);
        }

        public static float value => (float)(mSource.Next(0, 16777217) / 16777216.0);

        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return mSource.Next(min, max);
            return max + 1 + mSource.Next(0, min - max);
        }

        public static float Range(float min, float max) => min + (max - min) * value;

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = mSource.NextDouble() * Math.PI * 2.0;
                double radius = Math.Sqrt(mSource.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = mSource.NextDouble() * 2.0 - 1.0;
                double angle = mSource.NextDouble() * Math.PI * 2.0;
                double r = Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)), (float)z);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(mSource.NextDouble(), 1.0 / 3.0);

        public static Quaternion rotation
        {
            get
            {
                double u1 = mSource.NextDouble(), u2 = mSource.NextDouble() * Math.PI * 2.0, u3 = mSource.NextDouble() * Math.PI * 2.0;
                double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }

        public static Color ColorHSV() => ColorHSV(0f, 1f, 0f, 1f, 0f, 1f);

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax) =>
            Color.HSVToRGB(Range(hueMin, hueMax), Range(saturationMin, saturationMax), Range(valueMin, valueMax), true);
    }
}
