// Stand-in for Unity's UnityEngine.Random (headless engine, see DESIGN.md).
using System;

namespace UnityEngine
{
    public static class Random
    {
        // Seeded from PLAYER_SEED when set, so a test's run repeats.
        private static readonly System.Random s_random = int.TryParse(Environment.GetEnvironmentVariable("PLAYER_SEED"), out int seed)
            ? new System.Random(seed) : new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : s_random.Next(minInclusive, maxExclusive);
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            // Unity's float Range can return maxInclusive, but NextDouble here stays below 1, so
            // the maximum is reached only through float rounding.
            return minInclusive + (float)s_random.NextDouble() * (maxInclusive - minInclusive);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double a = s_random.NextDouble() * 2 * Math.PI, r = Math.Sqrt(s_random.NextDouble());
                return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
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
    }
}
