// Stand-in for UnityEngine.Time: the clock that EngineLoop advances each frame.
namespace UnityEngine
{
    public static class Time
    {
        static float s_TimeScale = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float timeScale
        {
            get => s_TimeScale;
            set => s_TimeScale = value < 0f ? 0f : value;
        }

        internal static void BeginFrame(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * s_TimeScale;
        }

        internal static void EndFrame()
        {
            time += deltaTime;
            unscaledTime += unscaledDeltaTime;
            // realtimeSinceStartup moves only by the frame steps passed to BeginFrame, unlike
            // Unity, where it reads the real clock even mid-frame.
            realtimeSinceStartup += unscaledDeltaTime;
            frameCount++;
        }

        internal static void ResetClock()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            s_TimeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
