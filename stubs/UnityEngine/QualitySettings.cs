// Stand-in for the Unity engine: UnityEngine.QualitySettings (holds what the game sets).
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static int masterTextureLimit { get; set; }
    }
}
