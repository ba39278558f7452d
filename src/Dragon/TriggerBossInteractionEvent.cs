/*
 * Asks the boss room interaction handler to run the configured interaction ID, then plays the
 * optional sound and music events.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class TriggerBossInteractionEvent : TriggerEvent
    {
        [SerializeField]
        private BossRoomInteractions m_interactionHandler;
        [SerializeField]
        private int m_interactionID;

        [SerializeField]
        private PostFabricEvent m_sndInteraction;
        [SerializeField]
        private PostFabricEvent m_musInteraction;

        public override void Trigger(Collider collider, GameObject sender)
        {
            // Without a handler neither the interaction nor either sound runs; each sound is also
            // optional on its own.
            if (m_interactionHandler != null)
            {
                m_interactionHandler.TriggerInteraction(m_interactionID);

                if (m_sndInteraction != null)
                {
                    m_sndInteraction.PlayEvent();
                }

                if (m_musInteraction != null)
                {
                    m_musInteraction.PlayEvent();
                }
            }
        }
    }
}
