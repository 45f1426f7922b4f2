// Stand-in for the Unity engine: Time, on a fixed frame of 1/60 s; deltaTime is scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = StandIn.Engine.FrameTime;
            deltaTime = StandIn.Engine.FrameTime * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            time = deltaTime = unscaledDeltaTime = 0f;
            frameCount = 0;
        }
    }
}
