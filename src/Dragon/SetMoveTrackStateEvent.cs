/*
 * Sets the referenced move track to the configured elemental state when triggered; the collider
 * and sender play no part.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Triggers a track state change.
    /// </summary>
    public class SetMoveTrackStateEvent : TriggerEvent
    {
        [SerializeField]
        private MoveTrack m_moveTrack;

        [SerializeField]
        private ElementalState m_targetState;

        public override void Trigger(Collider collider, GameObject sender)
        {
            m_moveTrack.SetTrackState(m_targetState);
        }
    }
}
