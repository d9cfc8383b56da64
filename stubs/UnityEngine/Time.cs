// Stand-in for Unity's Time: the frame and fixed-step clocks that the player loop advances.
// Inside FixedUpdate, deltaTime is the fixed step, as in Unity.
namespace UnityEngine
{
    public static class Time
    {
        internal static float frameDelta;
        internal static bool inFixedStep;

        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta * timeScale;
        public static float unscaledDeltaTime => frameDelta;
        public static float smoothDeltaTime => frameDelta * timeScale;
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            frameDelta = 0;
            inFixedStep = false;
            timeScale = 1;
            fixedDeltaTime = 0.02f;
            time = 0;
            unscaledTime = 0;
            frameCount = 0;
        }
    }
}
