// Stand-in for UnityEngine.Time (engine clock, advanced by StandIn.Frame).
namespace UnityEngine
{
    /// <summary>
    /// Frame clock. StandIn.Frame(dt) advances the unscaled clock by dt and the scaled clock by dt * timeScale.
    /// realtimeSinceStartup is the unscaled clock (so runs are repeatable).
    /// </summary>
    public static class Time
    {
        private static float scaledDelta;
        internal static bool inFixedStep;
        internal static float fixedTime;

        public static float time { get; internal set; }

        public static float deltaTime => inFixedStep ? fixedDeltaTime : scaledDelta;

        public static float unscaledTime { get; internal set; }

        public static float unscaledDeltaTime { get; internal set; }

        public static float realtimeSinceStartup => unscaledTime;

        public static float timeScale { get; set; } = 1f;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static int frameCount { get; internal set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            scaledDelta = dt * timeScale;
            time += scaledDelta;
        }

        internal static void Reset()
        {
            time = unscaledTime = unscaledDeltaTime = scaledDelta = fixedTime = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
            inFixedStep = false;
        }
    }
}
