/*
 * Flips one boss-room flag on every registered boss with each trigger: the first trigger sets it
 * true, the next false, and so on.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class GenericBossRoomInteraction : BossRoomInteraction
    {
        [SerializeField]
        private int m_bossRoomInteraction;
        private bool m_currentState;

        public override void Trigger()
        {
            m_currentState = !m_currentState;
            for (int i = 0; i < m_Bossspawnables.Count; i++)
            {
                m_Bossspawnables[i].SetBossRoomInteractionBool(m_currentState, m_bossRoomInteraction);
            }
        }
    }
}
