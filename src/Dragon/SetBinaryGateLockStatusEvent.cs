/*
 * Writes one lock value, m_locked, to every binary gated action in the target list, so a single
 * trigger locks or unlocks them all together.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Triggers an event to lock/unlock binary gates.
    /// </summary>
    public class SetBinaryGateLockStatusEvent : TriggerEvent
    {
        [SerializeField]
        private List<BinaryGatedAction> m_targets;

        [SerializeField]
        private bool m_locked;

        public override void Trigger(Collider collider, GameObject sender)
        {
            for (int i = 0; i < m_targets.Count; ++i)
            {
                // Null list entries are skipped.
                if(m_targets[i] != null)
                {
                    m_targets[i].Locked = m_locked;
                }
            }
        }
    }
}
