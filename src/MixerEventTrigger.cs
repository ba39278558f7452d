/*
 * Pushes an audio mixer snapshot, or pops back to the previous mix, through MixerEvents, each with
 * its own transition time. Validity is decided once in Awake, so a snapshot assigned later has no
 * effect until Awake runs again.
 */
using UnityEngine;
using UnityEngine.Audio;


namespace Sellaren
{
    public class MixerEventTrigger : MonoBehaviour
    {
        #region fields

        [SerializeField]
        private AudioMixerSnapshot m_audioSnapshot;

        [SerializeField]
        private float              m_audioSnapshotTransTime = 0.5f;

        [SerializeField]
        private float              m_audioSnapshotPopTransTime = 0.5f;

        private bool               m_hasValidMixerEvent = false;

        #endregion

        #region methods

        private void Awake()
        {
            // Cached once, so every push and pop reads a flag instead of testing the snapshot.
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
                // Popping is also gated on having a snapshot assigned, even though the pop call
                // takes none.
                MixerEvents.PopMixerSnapshot(m_audioSnapshotPopTransTime);
            }
        }
        #endregion
    }
}
