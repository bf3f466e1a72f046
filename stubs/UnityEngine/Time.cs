// Stand-in for Unity's Time: frame time that the host's steps advance, scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        internal static int s_FrameCount;
        internal static float s_UnscaledTime;

        public static float deltaTime { get; internal set; }

        public static float unscaledDeltaTime { get; internal set; }

        // Scaled time since the start.
        public static float time { get; internal set; }

        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float unscaledDelta)
        {
            s_FrameCount++;
            unscaledDeltaTime = unscaledDelta;
            deltaTime = unscaledDelta * timeScale;
            time += deltaTime;
            s_UnscaledTime += unscaledDelta;
        }

        internal static void Reset()
        {
            s_FrameCount = 0;
            s_UnscaledTime = 0f;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            time = 0f;
            timeScale = 1f;
        }
    }
}
