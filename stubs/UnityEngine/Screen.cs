// Stand-in for Unity's engine (core): Screen (1920x1080 unless set), Resolution, QualitySettings
// and Cursor. They hold values; nothing is shown.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        private static int _width = 1920;
        private static int _height = 1080;

        public static int width
        {
            get { return _width; }
        }

        public static int height
        {
            get { return _height; }
        }

        public static bool fullScreen { get; set; } = true;

        // What the (absent) monitor offers, smallest first.
        public static Resolution[] resolutions
        {
            get
            {
                return new Resolution[]
                {
                    new Resolution { width = 1280, height = 720 },
                    new Resolution { width = 1600, height = 900 },
                    new Resolution { width = 1920, height = 1080 }
                };
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Width and height change at once here, while Unity applies a resolution switch only
            // when the current frame ends.
            _width = width;
            _height = height;
            fullScreen = fullscreen;
        }

        internal static void reset()
        {
            _width = 1920;
            _height = 1080;
            fullScreen = true;
        }
    }

    public static class QualitySettings
    {
        private static readonly string[] _names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        private static int _level = 5;

        public static string[] names
        {
            get { return (string[])_names.Clone(); }
        }

        public static int GetQualityLevel()
        {
            return _level;
        }

        public static void SetQualityLevel(int index)
        {
            SetQualityLevel(index, true);
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            if (index >= 0 && index < _names.Length) _level = index;
        }

        internal static void reset()
        {
            _level = 5;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        internal static void reset()
        {
            visible = true;
        }
    }
}
