// Stand-in for Unity's engine: UnityEngine.Random (global pseudo-random numbers, seedable).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _random = new System.Random();

        public static void InitState(int seed) { _random = new System.Random(seed); }

        // 0..1, both ends included, as Unity.
        public static float value => (float)(_random.Next(0, 16777217) / 16777216.0);

        // min..max inclusive.
        public static float Range(float min, float max) => min + (max - min) * value;

        // min..max-1 (max excluded); with max < min, max+1..min, as Unity.
        public static int Range(int min, int max)
        {
            if (min < max) return _random.Next(min, max);
            if (min > max) return min - _random.Next(0, min - max);
            return min;
        }
    }
}
