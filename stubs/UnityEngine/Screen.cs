// Stand-in for the Unity engine (UnityEngine): Screen and Resolution. The size and dpi come from the host's
// environment: SCREEN_WIDTH, SCREEN_HEIGHT (default 1280x720) and SCREEN_DPI (default 96, a desktop monitor).
using System;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        private static int Setting(string name, int fallback)
        {
            int value;
            return int.TryParse(Environment.GetEnvironmentVariable(name), out value) ? value : fallback;
        }

        public static int width { get { return Setting("SCREEN_WIDTH", 1280); } }
        public static int height { get { return Setting("SCREEN_HEIGHT", 720); } }
        public static float dpi { get { return Setting("SCREEN_DPI", 96); } }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height }; }
        }
    }
}
