/*
 * Makes its collider a trigger on the Player Trigger layer and reports Player components entering
 * or leaving it to the owning HotburpleBossCamera. Trigger events are ignored until an owner is
 * set.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class HotburpleBossCameraCollider : MonoBehaviour
    {
        private HotburpleBossCamera m_owner;
        
        private void Awake()
        {
            Collider col = GetComponent<Collider>();
            if (col != null) col.isTrigger = true;

            gameObject.layer = LayerMask.NameToLayer("Player Trigger");
        }

        public void SetOwner(HotburpleBossCamera owner)
        {
            m_owner = owner;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (m_owner == null) return;

            // Only colliders whose own GameObject carries a Player component count; GetComponent
            // does not search parent objects.
            Player player = other.GetComponent<Player>();
            if (player != null)
            {
                m_owner.PlayerEnteredArea(player.CharacterType);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (m_owner == null) return;

            Player player = other.GetComponent<Player>();
            if (player != null)
            {
                m_owner.PlayerExitedArea(player.CharacterType);
            }
        }
    }
}
