// Stand-in for the Unity engine: UnityEngine.Resources (a registry of assets by path that the host or a test fills).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        static Resources()
        {
            EngineLoop.OnReset += s_Assets.Clear;
        }

        // Null when nothing of type T is registered at the path, as Unity returns for a missing asset.
        public static T Load<T>(string path) where T : Object
        {
            Object asset;
            if (s_Assets.TryGetValue(path, out asset))
                return asset as T;
            return null;
        }
    }
}
