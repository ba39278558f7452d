/*
 * Forwards the BeginFiring animation event to the AttackAirstrike found among its parents at
 * Awake, and ignores the event if none was found.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class AttackAnimationEvents : MonoBehaviour
    {
        AttackAirstrike m_attackAirstrike;

        private void Awake()
        {
            m_attackAirstrike = GetComponentInParent<AttackAirstrike>();
        }

        private void BeginFiring()
        {
            if (m_attackAirstrike != null)
            {
                m_attackAirstrike.BeginFiring();
            }
        }
    }
}
