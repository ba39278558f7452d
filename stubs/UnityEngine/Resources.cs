// Stand-in for the Unity engine: UnityEngine.Resources (no assets are here, so every load finds nothing).
namespace UnityEngine
{
    public static class Resources
    {
        // Null, as Unity returns for a missing asset.
        public static T Load<T>(string path) where T : Object
        {
            return null;
        }
    }
}
