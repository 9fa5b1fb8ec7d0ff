// Stand-in for the Unity engine (UnityEngine): Input, reading the state that the host sets (no devices here,
// so every axis rests at 0).
namespace UnityEngine
{
    public static class Input
    {
        public static int touchCount { get; private set; }

        public static float GetAxis(string axisName)
        {
            return 0f;
        }

        // Host-facing (not Unity): the number of fingers on the screen.
        public static void SetTouchCount(int count)
        {
            touchCount = count;
        }
    }
}
