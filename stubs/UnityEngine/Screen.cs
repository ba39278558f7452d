// Stand-in for the Unity engine: UnityEngine.Screen (a 1920x1080 display at 60 Hz, its only mode; the window takes the size the game sets).
namespace UnityEngine
{
    public static class Screen
    {
        private static int s_width = 1920;
        private static int s_height = 1080;

        public static int width
        {
            get { return s_width; }
        }

        public static int height
        {
            get { return s_height; }
        }

        public static Resolution currentResolution
        {
            get
            {
                Resolution resolution = new Resolution();
                resolution.width = 1920;
                resolution.height = 1080;
                resolution.refreshRate = 60;
                return resolution;
            }
        }

        public static Resolution[] resolutions
        {
            get { return new Resolution[] { currentResolution }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            s_width = width;
            s_height = height;
        }
    }
}
