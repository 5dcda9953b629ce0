// Stand-in for UnityEngine.Time: game time advanced by Engine.Frame at a fixed step.
namespace UnityEngine
{
    public static class Time
    {
        internal static float gameTime;
        internal static int frames;
        private static float scale = 1f;

        public static float time { get { return gameTime; } }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        public static float unscaledDeltaTime
        {
            get
            {
                int rate = Application.targetFrameRate;
                // A fixed step, unlike Unity's, which is the measured frame time.
                return 1f / (rate <= 0 ? 30 : rate);
            }
        }

        public static float deltaTime
        {
            get { return unscaledDeltaTime * scale; }
        }
    }
}
