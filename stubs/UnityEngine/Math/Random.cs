// Stand-in for UnityEngine.Random (engine random numbers).
using System;

namespace UnityEngine
{
    /// <summary>Engine random numbers over one System.Random; Random.InitState seeds it (tests use that).</summary>
    public static class Random
    {
        private static System.Random rng = new System.Random();

        /// <summary>
        /// A given seed yields System.Random's sequence, so seeded results here differ from the
        /// numbers Unity gives for the same seed.
        /// </summary>
        public static void InitState(int seed) => rng = new System.Random(seed);

        /// <summary>Float in [min, max].</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * (float)rng.NextDouble();
        }

        /// <summary>Int in [min, max); min when the range is empty.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            return minInclusive < maxExclusive ? rng.Next(minInclusive, maxExclusive) : maxExclusive + 1 + rng.Next(minInclusive - maxExclusive);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    Vector2 v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f)
                    {
                        return v;
                    }
                }
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f)
                    {
                        return v;
                    }
                }
            }
        }
    }
}
