// Stand-in for the Fabric audio middleware: Fabric.FabricManager, the root object of the audio hierarchy; Fabric counts as initialised while one exists.
using UnityEngine;

namespace Fabric
{
    public class FabricManager : MonoBehaviour
    {
        private static FabricManager s_instance;

        public static FabricManager Instance
        {
            get { return s_instance; }
        }

        public static bool IsInitialised()
        {
            return s_instance != null;
        }

        /// <summary>The Fabric component under this manager whose game object has the given name, or null.</summary>
        public Component GetComponentByName(string name)
        {
            Component[] components = GetComponentsInChildren<Component>(true);
            for (int i = 0; i < components.Length; i++)
            {
                if (components[i].name == name)
                {
                    return components[i];
                }
            }
            return null;
        }

        private void Awake()
        {
            if (s_instance == null)
            {
                s_instance = this;
            }
        }

        private void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }
    }
}
