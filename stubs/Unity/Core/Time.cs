// Stand-in for UnityEngine.Time: game time advancing a fixed step (Player.FrameTime) per frame.
using System;
using System.Diagnostics;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public partial class Time
    {
        private static double s_Time;
        private static double s_UnscaledTime;
        private static double s_Realtime;
        private static int s_FrameCount;
        private static float s_TimeScale = 1f;
        private static readonly Stopwatch s_FrameWatch = Stopwatch.StartNew();

        public static float time => (float)s_Time;
        public static double timeAsDouble => s_Time;
        public static float unscaledTime => (float)s_UnscaledTime;
        public static double unscaledTimeAsDouble => s_UnscaledTime;
        /// <summary>
        /// Every frame lasts exactly Player.FrameTime, scaled by timeScale, rather than the
        /// measured frame duration Unity reports.
        /// </summary>
        public static float deltaTime => Player.FrameTime * s_TimeScale;
        /// <summary>
        /// Any value is stored here, negative ones too, unlike Unity, which rejects values outside
        /// 0 to 100 with an error.
        /// </summary>
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = value; }
        public static float unscaledDeltaTime => Player.FrameTime;
        public static float fixedDeltaTime { get; set; } = Player.FrameTime;
        public static int frameCount => s_FrameCount;

        /// <summary>Real-time clock: at least one FrameTime per frame, plus real time spent within the frame.</summary>
        public static float realtimeSinceStartup => (float)realtimeSinceStartupAsDouble;

        public static double realtimeSinceStartupAsDouble
        {
            get
            {
                lock (s_FrameWatch) return s_Realtime + s_FrameWatch.Elapsed.TotalSeconds;
            }
        }

        internal static void ResetClock()
        {
            lock (s_FrameWatch)
            {
                s_Time = 0;
                s_UnscaledTime = 0;
                s_Realtime = 0;
                s_FrameCount = 0;
                s_TimeScale = 1f;
                fixedDeltaTime = Player.FrameTime;
                s_FrameWatch.Restart();
            }
        }

        internal static void BeginFrame()
        {
            lock (s_FrameWatch)
            {
                s_FrameCount++;
                s_UnscaledTime += Player.FrameTime;
                s_Time += Player.FrameTime * s_TimeScale;
                s_Realtime += Math.Max(Player.FrameTime, s_FrameWatch.Elapsed.TotalSeconds);
                s_FrameWatch.Restart();
            }
        }

        internal static double RealSecondsIntoFrame()
        {
            lock (s_FrameWatch) return s_FrameWatch.Elapsed.TotalSeconds;
        }
    }
}
