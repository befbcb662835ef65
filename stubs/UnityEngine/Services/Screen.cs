// Stand-in for UnityEngine.Screen (engine screen info).
namespace UnityEngine
{
    /// <summary>
    /// Screen size, orientation and safe area. 1080x1920 portrait unless the host resizes it; turning
    /// to another orientation swaps width and height, as a phone does.
    /// </summary>
    public static class Screen
    {
        private static Rect? safeAreaSet;

        public static int width { get; private set; } = 1080;

        public static int height { get; private set; } = 1920;

        public static Resolution currentResolution => new Resolution { width = width, height = height };

        /// <summary>The whole screen unless the host set another area with StandInSetSafeArea.</summary>
        public static Rect safeArea => safeAreaSet ?? new Rect(0, 0, width, height);

        public static ScreenOrientation orientation
        {
            get => width > height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
            set
            {
                if ((value == ScreenOrientation.LandscapeLeft) != (width > height))
                {
                    StandInSetSize(height, width);
                }
            }
        }

        /// <summary>Stand-in only: sets the screen size in pixels.</summary>
        public static void StandInSetSize(int newWidth, int newHeight)
        {
            width = newWidth;
            height = newHeight;
        }

        /// <summary>Stand-in only: sets the safe area; null means the whole screen.</summary>
        public static void StandInSetSafeArea(Rect? area)
        {
            safeAreaSet = area;
        }

        /// <summary>Stand-in only: back to 1080x1920 portrait with the whole screen safe.</summary>
        public static void StandInReset()
        {
            StandInSetSize(1080, 1920);
            safeAreaSet = null;
        }
    }
}
