// Stand-in for the Unity engine: UnityEngine.Time.
namespace UnityEngine
{
    public partial class Time
    {
        private static float s_TimeScale = 1f;

        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static int frameCount { get; internal set; }

        // The player loop's clock, unaffected by timeScale, as the stand-in has no wall clock of its own.
        public static float realtimeSinceStartup
        {
            get { return (float)EngineLoop.s_UnscaledTime; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void ResetClock()
        {
            s_TimeScale = 1f;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            time = 0f;
            unscaledTime = 0f;
            fixedTime = 0f;
            frameCount = 0;
        }
    }
}
