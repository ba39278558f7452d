// Stand-in for the Unity engine: UnityEngine.Screen (a fixed 1920x1080 display at 60 Hz).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width
        {
            get { return 1920; }
        }

        public static int height
        {
            get { return 1080; }
        }

        public static Resolution currentResolution
        {
            get
            {
                Resolution resolution = new Resolution();
                resolution.width = width;
                resolution.height = height;
                resolution.refreshRate = 60;
                return resolution;
            }
        }
    }
}
