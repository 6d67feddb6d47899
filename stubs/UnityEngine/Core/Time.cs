// Stand-in for Unity's Time: frame clock advanced by Host.Tick (scaled and unscaled time, delta times, frame count); realtimeSinceStartup is the wall clock since the start.
using System;

namespace UnityEngine
{
    public static class Time
    {
        static float s_time, s_deltaTime, s_unscaledTime, s_unscaledDeltaTime, s_timeScale = 1f;
        static int s_frameCount;
        static readonly System.Diagnostics.Stopwatch s_realtime = System.Diagnostics.Stopwatch.StartNew();
        internal static bool s_inFixedUpdate;

        public static float time => s_time;
        public static float deltaTime => s_inFixedUpdate ? fixedDeltaTime : s_deltaTime;
        public static float unscaledTime => s_unscaledTime;
        public static float unscaledDeltaTime => s_unscaledDeltaTime;
        public static float realtimeSinceStartup => (float)s_realtime.Elapsed.TotalSeconds;
        /// <summary>
        /// This stub returns the same value as time and never resets it on a scene load, unlike
        /// Unity.
        /// </summary>
        public static float timeSinceLevelLoad => s_time;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount => s_frameCount;

        public static float timeScale
        {
            get => s_timeScale;
            set => s_timeScale = Math.Max(0f, value);
        }

        internal static void Advance(float seconds)
        {
            s_unscaledDeltaTime = seconds;
            s_deltaTime = seconds * s_timeScale;
            s_unscaledTime += seconds;
            s_time += s_deltaTime;
            s_frameCount++;
        }

        internal static void Reset()
        {
            s_time = s_deltaTime = s_unscaledTime = s_unscaledDeltaTime = 0f;
            s_timeScale = 1f;
            s_frameCount = 0;
            s_realtime.Restart();
            s_inFixedUpdate = false;
            fixedDeltaTime = 0.02f;
        }
    }
}
