// Stand-in for the Unity engine: UnityEngine.ShadowQuality.
namespace UnityEngine
{
    public enum ShadowQuality
    {
        All = 2
    }
}
