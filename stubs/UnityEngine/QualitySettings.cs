// Stand-in for the Unity engine: UnityEngine.QualitySettings.
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
