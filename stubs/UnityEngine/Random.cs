// Stand-in for Unity's engine (UnityEngine.Random): a seeded generator, so a run is the same every time.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random _rng = new System.Random(1);

        public static float value => (float)_rng.NextDouble();
        // int max is exclusive (a max <= min gives min); float max is inclusive.
        public static int Range(int min, int max) => max <= min ? min : _rng.Next(min, max);
        public static float Range(float min, float max) => min + (max - min) * (float)_rng.NextDouble();
    }
}
