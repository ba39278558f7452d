/*
 * Starts the referenced lerper in the set direction for m_duration; QuickLerp ignores the call
 * when its current value already equals the target.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class TriggerQuickLerpEvent : TriggerEvent
    {
        [SerializeField]
        private QuickLerp m_lerper;

        [SerializeField]
        private QuickLerp.LerpDirection m_direction;

        [SerializeField]
        private float m_duration;

        public override void Trigger(Collider collider, GameObject sender)
        {
            m_lerper.StartLerp(m_direction, m_duration);
        }
    }
}
