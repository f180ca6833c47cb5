// Stand-in for Unity's engine (core): UnityEngine.Time, in simulated time. A frame is 1/60 s of
// unscaled time; timeScale scales game time (0 stops it, and with it FixedUpdate, WaitForSeconds
// and Invoke). Inside FixedUpdate, time and deltaTime are the fixed step's.
namespace UnityEngine
{
    public static class Time
    {
        internal const double FRAME = 1.0 / 60.0;

        internal static double _time;
        internal static double _fixedTime;
        internal static double _unscaledTime;
        internal static float _deltaTime;
        internal static int _frameCount;
        internal static float _timeScale = 1f;
        internal static float _fixedDeltaTime = 0.02f;
        internal static bool _inFixedStep;

        public static float time
        {
            get { return (float)(_inFixedStep ? _fixedTime : _time); }
        }

        public static float deltaTime
        {
            get { return _inFixedStep ? _fixedDeltaTime : _deltaTime; }
        }

        public static float fixedDeltaTime
        {
            get { return _fixedDeltaTime; }
            set { _fixedDeltaTime = value; }
        }

        public static int frameCount
        {
            get { return _frameCount; }
        }

        // Simulated: unscaled time since start-up (no real clock).
        public static float realtimeSinceStartup
        {
            get { return (float)_unscaledTime; }
        }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value < 0f ? 0f : value; }
        }

        internal static void reset()
        {
            _time = 0;
            _fixedTime = 0;
            _unscaledTime = 0;
            _deltaTime = 0f;
            _frameCount = 0;
            _timeScale = 1f;
            _fixedDeltaTime = 0.02f;
            _inFixedStep = false;
        }

        internal static void beginFrame()
        {
            _frameCount++;
            _unscaledTime += FRAME;
            _deltaTime = (float)(FRAME * _timeScale);
            _time += FRAME * _timeScale;
        }

        // The next fixed step due by the frame's time, if any.
        internal static bool nextFixedStep()
        {
            if (_fixedDeltaTime <= 0f || _fixedTime + _fixedDeltaTime > _time + 1e-9) return false;
            _fixedTime += _fixedDeltaTime;
            return true;
        }
    }
}
