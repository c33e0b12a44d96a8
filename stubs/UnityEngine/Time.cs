// Stand-in for UnityEngine: simulated time; every frame is 1/60 s of unscaled time, never the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameStep = 1f / 60f;
        private static float _deltaTime;
        private static float _fixedAccumulator;
        private static bool _inFixed;

        /// <summary>
        /// Unlike Unity, time does not switch to the fixed step's time inside fixed steps.
        /// </summary>
        public static float time { get; private set; }
        public static float deltaTime { get { return _inFixed ? fixedDeltaTime : _deltaTime; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Unity exposes frameCount publicly; here only engine code can read it.
        /// </summary>
        internal static int frameCount { get; private set; }

        internal static void Reset()
        {
            time = 0;
            _deltaTime = 0;
            _fixedAccumulator = 0;
            _inFixed = false;
            unscaledDeltaTime = 0;
            fixedDeltaTime = 0.02f;
            realtimeSinceStartup = 0;
            timeScale = 1f;
            frameCount = 0;
        }

        internal static void BeginFrame()
        {
            frameCount++;
            unscaledDeltaTime = FrameStep;
            realtimeSinceStartup += FrameStep;
            _deltaTime = FrameStep * timeScale;
            time += _deltaTime;
            _fixedAccumulator += _deltaTime;
        }

        /// <summary>True while another fixed step is due from the accumulated scaled time.</summary>
        internal static bool TakeFixedStep()
        {
            if (_fixedAccumulator < fixedDeltaTime - 1e-6f) return false;
            _fixedAccumulator -= fixedDeltaTime;
            _inFixed = true;
            return true;
        }

        internal static void EndFixed()
        {
            _inFixed = false;
        }
    }
}
