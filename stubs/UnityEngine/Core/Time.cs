// Stand-in for UnityEngine.Time: advanced once per Engine.Frame; timeScale 1 unless set;
// timeSinceLevelLoad restarts on each scene load; realtimeSinceStartup follows the wall clock (and never
// falls behind the frames' own time, so frames run faster than real time still see it advance).
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static float levelLoadTime;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedUnscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeSinceLevelLoad => time - levelLoadTime;
        public static float realtimeSinceStartup => (float)Math.Max(clock.Elapsed.TotalSeconds, unscaledTime);

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            fixedUnscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            unscaledTime += dt;
            time += deltaTime;
        }

        internal static void LevelLoaded() => levelLoadTime = time;

        internal static void Reset()
        {
            clock.Restart();
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = fixedUnscaledDeltaTime = 0;
            fixedDeltaTime = 0.02f;
            time = unscaledTime = levelLoadTime = 0;
            frameCount = 0;
        }
    }
}
