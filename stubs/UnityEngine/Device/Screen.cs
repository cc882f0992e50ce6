// Stand-in for the engine's Screen (UnityEngine): a fixed 1920x1080 display at 96 dpi; the sleep timeout is kept.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        public static float dpi { get { return 96f; } }
        public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }

        /// <summary>
        /// Gives only width and height, without the refresh rate that Unity's Resolution.ToString
        /// appends.
        /// </summary>
        public override string ToString() { return width + " x " + height; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
