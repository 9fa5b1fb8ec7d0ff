// Stand-in for the Unity engine (UnityEngine): Time, advanced only by the host's frame driver (Host.Frame) so runs repeat exactly.
namespace UnityEngine
{
    public static class Time
    {
        static int frames, levelFrame;

        public static float deltaTime
        {
            get { return Host.DeltaTime; }
        }

        public static float time
        {
            get { return (float)(frames * (double)Host.DeltaTime); }
        }

        public static float realtimeSinceStartup
        {
            // Returns the same frame-based time as time, unlike Unity, where this is real time
            // since startup and does not depend on frames.
            get { return time; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)((frames - levelFrame) * (double)Host.DeltaTime); }
        }

        public static int frameCount
        {
            get { return frames; }
        }

        internal static void Advance()
        {
            frames++;
        }

        internal static void LevelLoaded()
        {
            levelFrame = frames;
        }

        internal static void Reset()
        {
            frames = levelFrame = 0;
        }
    }
}
