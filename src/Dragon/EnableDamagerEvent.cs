/*
 * Sets a puzzle damager's active state to disabled or enabled, or flips it, when triggered.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class EnableDamagerEvent : TriggerEvent
    {
        [SerializeField]
        private PuzzleDamager m_damager;

        [SerializeField]
        private DamagerState m_state;

        private enum DamagerState
        {
            Disabled,
            Enabled,
            Toggle
        }

        public override void Trigger(Collider collider, GameObject sender)
        {
            if(m_state == DamagerState.Toggle)
            {
                // One minus the numeric state turns 0 into 1 and 1 into 0.
                m_damager.ActiveState = (PuzzleDamager.DamagerActiveState)
                    (1 - (int)m_damager.ActiveState);
            }
            else
            {
                // Disabled and Enabled are cast by their numbers, 0 and 1.
                m_damager.ActiveState = (PuzzleDamager.DamagerActiveState)m_state;
            }
        }
    }
}
