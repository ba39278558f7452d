// Stand-in for the Unity engine: UnityEngine.LayerMask (fixed table of layer names).
namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>
        /// Layer names are set once, when the type loads. Unity instead reads them from the
        /// project's layer settings, so a layer added or renamed there is not found by NameToLayer
        /// or GetMask here.
        /// </summary>
        private static readonly string[] s_LayerNames = BuildLayerNames();

        private int m_Mask;

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < s_LayerNames.Length; i++)
            {
                if (s_LayerNames[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }

        private static string[] BuildLayerNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            // The game's own layers, as its scripts name them.
            string[] gameLayers =
            {
                "Player", "Enemy", "Player Attack", "Enemy Attack", "Player Trigger", "PlayerCollider",
                "Trigger", "Destructible", "PuzzleTarget", "DeathBox", "Navigation", "Geometry Blocker",
                "SkyHub Blocker", "Clouds"
            };
            for (int i = 0; i < gameLayers.Length; i++)
            {
                names[8 + i] = gameLayers[i];
            }
            return names;
        }
    }
}
