// Stand-in for Unity's engine (UnityEngine.Time): simulated game time, advanced by Engine.Step.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => Engine.DeltaTime;
        public static float time => (float)Engine.time;
        public static int frameCount => Engine.frame;
        public static float timeScale => 1f;
    }
}
