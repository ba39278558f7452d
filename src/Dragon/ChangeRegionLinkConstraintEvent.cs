/*
 * When triggered, sets the configured region link's constraint to the configured value; the
 * collider and sender are ignored, so every caller gets the same effect.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Handles changing a region link's constraints.
    /// </summary>
    public class ChangeRegionLinkConstraintEvent : TriggerEvent
    {
        [SerializeField]
        private RegionLink m_regionLink;

        [SerializeField]
        private RegionLink.LinkConstraint m_linkConstraint;

        public override void Trigger(Collider collider, GameObject sender)
        {
            m_regionLink.Constraint = m_linkConstraint;
        }
    }
}
