/*
 * Asset that holds the list of rumble profiles and exposes static lookups over it. The asset is
 * fetched from the global input manager on first access, and its identifier dictionary is built at
 * that moment. Lookups therefore work only once that manager exists; until then Instance stays
 * null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren
{
    /// <summary>
    /// Vibration Library
    /// </summary>
    [CreateAssetMenu(menuName = "Dragon/Input/Rumble Library")]
    public class RumbleLibrary : ScriptableObject
    {
        #region Inspector Fields

        [SerializeField] List<RumbleProfile> m_profiles = null;

        #endregion

        #region Private Fields

        private const string PATH = "Rumble Library";

        private Dictionary<string, RumbleProfile> m_profilesDict;


        private static RumbleLibrary instance;

        private static RumbleLibrary Instance
        {
            get
            {
                // The field is assigned before the dictionary is built, because
                // InitializeProfileIdentifiersDict reads Instance itself and finds it already set.
                if ((instance == null) && (GlobalAccessor.InputManager != null))
                {
                    instance = GlobalAccessor.InputManager.GetRumbleLibrary();
                    InitializeProfileIdentifiersDict();
                }

                return instance;
            }
        }

        #endregion

        public static string[] GetProfileIdentifiers()
        {
            string[] keys = new string[Instance.m_profiles.Count];
            for (int i = 0; i < Instance.m_profiles.Count; i++)
            {
                keys[i] = Instance.m_profiles[i].Identifier;
            }
            return keys;
        }

        public static RumbleProfile GetProfileFromIdentifier(string identifier)
        {
            RumbleProfile profile;
            // An unknown identifier returns null; a null identifier makes TryGetValue throw.
            Instance.m_profilesDict.TryGetValue(identifier, out profile);
            return profile;
        }

        private static void InitializeProfileIdentifiersDict()
        {
            Instance.m_profilesDict = new Dictionary<string, RumbleProfile>();

            for (int i = 0; i < Instance.m_profiles.Count; i++)
            {
                // Dictionary.Add throws on a repeated key, so identifiers in m_profiles must be
                // unique.
                Instance.m_profilesDict.Add(Instance.m_profiles[i].Identifier, Instance.m_profiles[i]);
            }
        }
    }
}
