// Stand-in for Unity's UnityEngine.Time on the engine's frame clock (engine not rebuilt; see README "Stand-ins").
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameDelta = 1f / 60f;
        internal static double timeD, unscaledTimeD, fixedTimeD;
        internal static bool inFixedStep;
        static float frameDeltaTime;

        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDeltaTime;
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time => inFixedStep ? (float)fixedTimeD : (float)timeD;
        public static float unscaledTime => (float)unscaledTimeD;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void BeginFrame()
        {
            frameCount++;
            // Unity measures the real elapsed frame time, while here every frame counts as exactly
            // 1/60 s, scaled by timeScale.
            unscaledDeltaTime = FrameDelta;
            frameDeltaTime = FrameDelta * timeScale;
            timeD += frameDeltaTime;
            unscaledTimeD += FrameDelta;
        }
    }
}
