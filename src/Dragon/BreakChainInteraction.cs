/*
 * On trigger, raises one boss-room flag on every registered boss, breaks that boss's left or right
 * chain, and advances the puzzle controller by one stage.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class BreakChainInteraction : BossRoomInteraction
    {
        public enum ChainType {Left,Right}
        [SerializeField]
        private ChainType m_chainType = ChainType.Left;

        [SerializeField]
        private GoregutterPuzzleController m_goregutterPuzzleController = null;

        [SerializeField]
        private int m_bossroomInteraction = 0;

        public override void Trigger()
        {
            if (m_Bossspawnables != null)
            {
                for (int I = 0; I < m_Bossspawnables.Count; I++)
                {
                    // The flag is set before the chain breaks, and each registered boss is treated
                    // as the dragon type for the chain call.
                    m_Bossspawnables[I].SetBossRoomInteractionBool(true, m_bossroomInteraction);
                    ((AIStateMachineBodyBossDragon)m_Bossspawnables[I]).BreakChain(m_chainType);
                }
            }
            if (m_goregutterPuzzleController != null)
            {
                m_goregutterPuzzleController.IncrementPuzzleStage();
            }
        }
    }
}
