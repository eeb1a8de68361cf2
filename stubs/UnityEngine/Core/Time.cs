// Stand-in for Unity's Time (UnityEngine): game and unscaled clocks that advance by a fixed step (captureDeltaTime, 1/60 s by default) each EngineLoop frame, scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        private const float DefaultStep = 1f / 60f;

        private static float s_Step = DefaultStep;
        private static float s_TimeScale = 1f;
        private static double s_Time;
        private static double s_UnscaledTime;
        private static float s_DeltaTime = DefaultStep;
        private static float s_UnscaledDeltaTime = DefaultStep;
        private static int s_FrameCount;

        // The length of one frame in unscaled seconds; tests may change it.
        public static float captureDeltaTime
        {
            get { return s_Step; }
            set { s_Step = value > 0f ? value : DefaultStep; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        public static float deltaTime { get { return s_DeltaTime; } }

        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }

        public static float smoothDeltaTime { get { return s_DeltaTime; } }

        public static float time { get { return (float)s_Time; } }

        public static float unscaledTime { get { return (float)s_UnscaledTime; } }

        public static float fixedTime { get { return (float)s_Time; } }

        // Frame-based like the other clocks, so runs stay deterministic.
        public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }

        public static int frameCount { get { return s_FrameCount; } }

        internal static void AdvanceFrame()
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = s_Step;
            s_DeltaTime = s_Step * s_TimeScale;
            s_UnscaledTime += s_UnscaledDeltaTime;
            s_Time += s_DeltaTime;
        }

        internal static void ResetClock()
        {
            s_Step = DefaultStep;
            s_TimeScale = 1f;
            s_Time = 0;
            s_UnscaledTime = 0;
            s_DeltaTime = DefaultStep;
            s_UnscaledDeltaTime = DefaultStep;
            s_FrameCount = 0;
        }
    }
}
