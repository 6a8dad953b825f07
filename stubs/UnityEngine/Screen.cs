// Stand-in for Unity's Screen, Resolution, Display, Cursor and QualitySettings (values the host or the game sets).
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
        public static bool fullScreen = true;
        public static Resolution currentResolution = Make(1920, 1080);
        public static Resolution[] resolutions = DefaultResolutions();

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
            if (fullscreen)
            {
                currentResolution = Make(width, height);
            }
        }

        private static Resolution Make(int width, int height)
        {
            Resolution r = new Resolution();
            r.width = width;
            r.height = height;
            r.refreshRate = 60;
            return r;
        }

        private static Resolution[] DefaultResolutions()
        {
            return new Resolution[] { Make(1280, 720), Make(1366, 768), Make(1600, 900), Make(1920, 1080) };
        }

        internal static void Reset()
        {
            width = 1920;
            height = 1080;
            fullScreen = true;
            currentResolution = Make(1920, 1080);
            resolutions = DefaultResolutions();
        }
    }

    public class Display
    {
        public static Display[] displays = { new Display() };
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }
}
