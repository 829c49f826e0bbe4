// Stand-in for UnityEngine.Time: frame time advanced by EngineHost.RunFrame; timeScale scales deltaTime and time.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        internal static double timeValue;
        internal static int frameCount;

        public static float deltaTime { get; private set; }
        public static float time { get { return (float)timeValue; } }
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

        internal static void Advance(float unscaled)
        {
            frameCount++;
            // No cap is applied here, unlike Unity, which limits deltaTime to
            // Time.maximumDeltaTime.
            deltaTime = unscaled * timeScale;
            timeValue += deltaTime;
        }

        internal static void Reset()
        {
            timeValue = 0;
            frameCount = 0;
            deltaTime = 0f;
            timeScale = 1f;
        }
    }
}
