/*
 * Tells one puzzle damager to retract, extend or toggle, passing m_shouldReturn through unchanged
 * to whichever call is made; a missing damager makes the trigger do nothing.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class TriggerPuzzleDamagerEvent : TriggerEvent
    {
        [SerializeField]
        private PuzzleDamager m_damager;

        [SerializeField]
        private DamagerState m_state;

        /// <summary>
        /// Forwarded as the single argument of Retract, Extend or Toggle; what it does is up to
        /// PuzzleDamager.
        /// </summary>
        [SerializeField]
        private bool m_shouldReturn;

        private enum DamagerState
        {
            Retract,
            Extend,
            Toggle
        }

        public override void Trigger(Collider collider, GameObject sender)
        {
            if(m_damager != null)
            {
                // Each enum value maps to one damager method, with no default branch.
                switch(m_state)
                {
                    case DamagerState.Retract:
                        {
                            m_damager.Retract(m_shouldReturn);
                            break;
                        }
                    case DamagerState.Extend:
                        {
                            m_damager.Extend(m_shouldReturn);
                            break;
                        }
                    case DamagerState.Toggle:
                        {
                            m_damager.Toggle(m_shouldReturn);
                            break;
                        }
                }
            }
        }
    }
}
