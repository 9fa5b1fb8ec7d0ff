// Stand-in for the Unity engine (UnityEngine): Random, a pseudo-random source.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random s_Random = new System.Random();

        // In [0, 1], both ends included, as in Unity.
        public static float value
        {
            get { return (float)(s_Random.Next(0, 16777217) / 16777216.0); }
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // Max is exclusive; Range(n, n) returns n.
        public static int Range(int min, int max)
        {
            return min < max ? s_Random.Next(min, max) : (min > max ? max + 1 + s_Random.Next(0, min - max) : min);
        }
    }
}
