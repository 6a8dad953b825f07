// Stand-in for Unity's UnityEngine.Time (advanced by PlayerLoop.Frame: one frame is one fixed step long).
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeValue;
        internal static double fixedTimeValue;
        internal static double unscaledTimeValue;
        internal static bool inFixedStep;
        internal static float frameDeltaTime = 0.02f;

        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
        public static int frameCount;
        public static float unscaledDeltaTime;

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : frameDeltaTime; }
        }

        public static float time
        {
            get { return (float)(inFixedStep ? fixedTimeValue : timeValue); }
        }

        public static double timeAsDouble
        {
            get { return inFixedStep ? fixedTimeValue : timeValue; }
        }

        public static float fixedTime
        {
            get { return (float)fixedTimeValue; }
        }

        public static float unscaledTime
        {
            get { return (float)unscaledTimeValue; }
        }

        internal static void Reset()
        {
            timeValue = 0;
            fixedTimeValue = 0;
            unscaledTimeValue = 0;
            inFixedStep = false;
            frameDeltaTime = 0.02f;
            unscaledDeltaTime = 0f;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
