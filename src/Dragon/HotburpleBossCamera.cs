/*
 * A DragonVirtualCamera that passes the area enter and exit reports from its collider on to the
 * HotburpleTopCamera that owns it.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class HotburpleBossCamera : DragonVirtualCamera
    {
        [SerializeField] private HotburpleBossCameraCollider m_collider;

        private HotburpleTopCamera m_owner;

        private void Awake()
        {
            if (m_collider != null) m_collider.SetOwner(this);
        }

        public void SetOwner(HotburpleTopCamera hotburpleTopCamera)
        {
            m_owner = hotburpleTopCamera;
        }

        public void PlayerEnteredArea(ExplorationCharacterType playerType)
        {
            // SetOwner must have run first; HotburpleTopCamera calls it in Awake.
            m_owner.PlayerEnteredArea(this, playerType);
        }

        public void PlayerExitedArea(ExplorationCharacterType playerType)
        {
            m_owner.PlayerExitedArea(playerType);
        }
    }
}
