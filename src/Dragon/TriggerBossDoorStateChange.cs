/*
 * Enables or disables one boss door, chosen by m_doorType, through BossDoor.SetState.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class TriggerBossDoorStateChange : TriggerEvent
    {
        /// <summary>
        /// Values 1 and 2 are cast straight to BossDoor.DoorState in Trigger, so they must match
        /// that enum's numbers.
        /// </summary>
        private enum DoorType
        {
            Left = 1,
            Right = 2
        }

        private enum State
        {
            Disabled,
            Enabled
        }

        [SerializeField]
        private BossDoor m_bossDoor;

        [SerializeField]
        private DoorType m_doorType;

        [SerializeField]
        private State m_state;

        public override void Trigger(Collider collider, GameObject sender)
        {
            m_bossDoor.SetState((BossDoor.DoorState)m_doorType, m_state == State.Enabled);
        }
    }
}
