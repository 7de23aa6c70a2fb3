// Stand-in for Unity's Time: simulated time, advanced by the stand-in frame loop (Engine.Frame).
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameStep = 1f / 60f;

        private static float s_TimeScale = 1f;

        public static float time { get; internal set; }
        public static float deltaTime { get { return FrameStep * s_TimeScale; } }
        internal static float unscaledTime;
        public static float unscaledDeltaTime { get { return FrameStep; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        internal static float fixedTime;
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; internal set; }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0f ? 0f : value; } }

        internal static void Reset()
        {
            time = 0f;
            unscaledTime = 0f;
            fixedTime = 0f;
            frameCount = 0;
            s_TimeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
