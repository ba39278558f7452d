/*
 * Sets one boss-room flag on every registered boss to the configured value on each trigger, so
 * repeated triggers leave it unchanged.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class PillarStateInteraction : BossRoomInteraction
    {
        [SerializeField]
        bool m_up;

        [SerializeField]
        private int m_bossRoomInteraction;

        public override void Trigger()
        {
            for (int i = 0; i < m_Bossspawnables.Count; i++)
            {
                m_Bossspawnables[i].SetBossRoomInteractionBool(m_up, m_bossRoomInteraction);
            }
        }
    }
}
