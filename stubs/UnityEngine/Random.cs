// Stand-in for Unity's Random: the engine's global random number source.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random source = new System.Random();

        // In [0, 1], both ends included.
        public static float value
        {
            get { return (float)(source.Next(0, 16777217) / 16777216.0); }
        }

        // min included, max excluded; when min > max the result lies in (max, min].
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return min + (int)(source.NextDouble() * ((long)max - min));
            }
            if (min > max)
            {
                return min - (int)(source.NextDouble() * ((long)min - max));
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
                double angle = source.NextDouble() * 2.0 * Math.PI;
                double radius = Math.Sqrt(source.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }
    }
}
