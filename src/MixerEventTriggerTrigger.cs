/*
 * Trigger-driven version of MixerEventTrigger. When Trigger fires, two inspector flags decide
 * whether it pushes the assigned snapshot or pops the mix. PushSnapshot and PopSnapshot can also
 * be called directly. Every mixer call goes through MixerEvents and runs only when a snapshot was
 * assigned at Awake.
 */
using UnityEngine;
using UnityEngine.Audio;


namespace Sellaren
{
    public class MixerEventTriggerTrigger : TriggerEvent
    {
        #region fields

        [SerializeField]
        private AudioMixerSnapshot m_audioSnapshot;

        [SerializeField]
        private float              m_audioSnapshotTransTime = 0.5f;

        [SerializeField]
        private float              m_audioSnapshotPopTransTime = 0.5f;

        [SerializeField]
        private bool               m_isMixPush = false;

        [SerializeField]
        private bool               m_isMixPop = false;

        private bool               m_hasValidMixerEvent = false;

        #endregion

        #region methods

        /// <summary>
        /// Caches whether a snapshot is assigned, which gates every push and pop below.
        /// </summary>
        protected override void Awake()
        {
            m_hasValidMixerEvent = null != m_audioSnapshot;
        }

        public void PushSnapshot()
        {
            if (m_hasValidMixerEvent)
            {
                MixerEvents.PushMixerSnapshot(m_audioSnapshot, m_audioSnapshotTransTime);
            }
        }

        public void PopSnapshot()
        {
            if (m_hasValidMixerEvent)
            {
                MixerEvents.PopMixerSnapshot(m_audioSnapshotPopTransTime);
            }
        }

        /// <summary>
        /// Push wins when both flags are set, and with neither set a trigger does nothing. The
        /// collider and sender are not used.
        /// </summary>
        public override void Trigger(Collider collider, GameObject sender)
        {
            if (m_isMixPush)
            {
                if (m_hasValidMixerEvent)
                {
                    MixerEvents.PushMixerSnapshot(m_audioSnapshot, m_audioSnapshotTransTime);
                }
            }
            else if (m_isMixPop)
            {
                // A pop from a trigger still needs a snapshot assigned to this component.
                if (m_hasValidMixerEvent)
                {
                    MixerEvents.PopMixerSnapshot(m_audioSnapshotPopTransTime);
                }
            }
        }

        public void TriggerEvent()
        {

        }
        #endregion
    }
}
