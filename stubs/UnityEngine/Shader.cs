// Stand-in for the Unity engine: UnityEngine.Shader (property ids are stable per name).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();

        // Ids are handed out in order of first use and never change for a name during the run.
        public static int PropertyToID(string name)
        {
            int id;
            if (!s_PropertyIds.TryGetValue(name, out id))
            {
                id = s_PropertyIds.Count + 1;
                s_PropertyIds.Add(name, id);
            }
            return id;
        }
    }
}
