/*
 * Tracks which exploration character types are inside each zone, in a static dictionary shared by
 * all zones and keyed by each zone's instance ID. Entering registers the current exploration
 * player's type once, and leaving removes it. Disabling a zone drops its whole entry so it stops
 * blocking. CanSwitch is true only when every zone's list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
    // While any player is inside one of these areas, switching is disabled.
    public class SwitchLockZone : BaseObject
    {
        /// <summary>
        /// A zone's list is created on its first registration, so a zone that nobody has entered
        /// has no key.
        /// </summary>
        private static Dictionary<int, List<ExplorationCharacterType>> m_mapping = new Dictionary<int, List<ExplorationCharacterType>>();
        int m_instanceID;
        public static bool CanSwitch {
            get {
                var count = 0;
                // The keys are copied so each list can be read by index; an empty dictionary
                // counts as zero and allows switching.
                var keys = new List<int>(m_mapping.Keys);
                for (var i = 0; i < m_mapping.Count; i++)
                {
                    count += m_mapping[keys[i]].Count;
                }
                return count == 0;
            }
        }
        public void OnTriggerEnter(Collider other) {
            Player player = null;
            if(DragonGlobalAccessor.DragonGame.IsCurrentExplorationPlayer(other.gameObject, ref player)) {
                RegisterPlayer(player);
            }
        }

        public void OnTriggerExit(Collider other) {
            Player player = null;
            if(DragonGlobalAccessor.DragonGame.IsCurrentExplorationPlayer(other.gameObject, ref player)) {
                if (m_mapping.ContainsKey(m_instanceID))
                    m_mapping[m_instanceID].Remove(player.CharacterType);
            }
        }
        protected override void Awake() {
            base.Awake();
            m_instanceID = GetInstanceID();
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            if (m_mapping != null)
            {
                if (m_mapping.ContainsKey(m_instanceID))
                {
                    m_mapping[m_instanceID].Clear();
                    m_mapping.Remove(m_instanceID);
                }
            }
        }

        /// <summary>
        /// Lets other code mark a player as inside the zone without a trigger event.
        /// </summary>
        public void Register(Player player)
        {
            RegisterPlayer(player);
        }

        private void RegisterPlayer(Player player)
        {
            if (!m_mapping.ContainsKey(m_instanceID))
                m_mapping.Add(m_instanceID, new List<ExplorationCharacterType>());
            if (!m_mapping[m_instanceID].Contains(player.CharacterType))
                m_mapping[m_instanceID].Add(player.CharacterType);
        }
    }
}
