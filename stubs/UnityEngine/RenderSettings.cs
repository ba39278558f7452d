// Stand-in for the Unity engine: UnityEngine.RenderSettings.
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static bool fog { get; set; }

        public static float fogDensity { get; set; } = 0.01f;

        public static Color fogColor { get; set; } = Color.gray;

        internal static void Reset()
        {
            fog = false;
            fogDensity = 0.01f;
            fogColor = Color.gray;
        }
    }
}
