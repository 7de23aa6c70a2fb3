// Stand-in for Unity's Time: simulated time, advanced by the stand-in frame loop (Engine.Frame).
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameStep = 1f / 60f;

        public static float time { get; internal set; }
        public static float deltaTime { get { return FrameStep; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        internal static float fixedTime;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            time = 0f;
            fixedTime = 0f;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
        }
    }
}
