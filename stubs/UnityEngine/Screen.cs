// Stand-in for Unity's engine (UnityEngine.Screen): a fixed 1280x720 screen at 96 dpi (the host may change it).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 1280, height = 720;
        public static float dpi = 96;
    }
}
