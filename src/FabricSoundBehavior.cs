using UnityEngine;

namespace Sellaren
{
    /// <summary>
    /// Animator state behaviour that posts a Fabric event when its state is entered and another when
    /// it is exited. The entered sound is stopped on exit and by ForceStop.
    /// </summary>
    public class FabricSoundBehavior : StateMachineBehaviour
    {
        [SerializeField]
        protected string m_sfxEnterEvent;

        [SerializeField]
        protected string m_sfxExitEvent;

        protected int m_sfxEnterEventID;
        protected int m_sfxExitEventID;
        protected bool m_hasEnterAudioEvent;
        protected bool m_hasExitAudioEvent;

        private bool m_initialized;
        private GameObject m_soundSource;

        private void Initialize()
        {
            // IDs are resolved once; a subclass may replace them afterwards (e.g. with a voice
            // prefix).
            m_hasEnterAudioEvent = !string.IsNullOrEmpty(m_sfxEnterEvent);
            m_hasExitAudioEvent = !string.IsNullOrEmpty(m_sfxExitEvent);
            if (m_hasEnterAudioEvent)
            {
                m_sfxEnterEventID = Fabric.EventManager.GetIDFromEventName(m_sfxEnterEvent);
            }
            if (m_hasExitAudioEvent)
            {
                m_sfxExitEventID = Fabric.EventManager.GetIDFromEventName(m_sfxExitEvent);
            }
            m_initialized = true;
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!m_initialized)
            {
                Initialize();
            }
            m_soundSource = animator.gameObject;
            if (m_hasEnterAudioEvent && Fabric.EventManager.Instance != null)
            {
                Fabric.EventManager.Instance.PostEvent(m_sfxEnterEventID, Fabric.EventAction.PlaySound, null, m_soundSource);
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!m_initialized)
            {
                Initialize();
            }
            ForceStop();
            m_soundSource = animator.gameObject;
            if (m_hasExitAudioEvent && Fabric.EventManager.Instance != null)
            {
                Fabric.EventManager.Instance.PostEvent(m_sfxExitEventID, Fabric.EventAction.PlaySound, null, m_soundSource);
            }
        }

        /// <summary>
        /// Stops the sound started on entering the state; nothing happens before the state was
        /// entered.
        /// </summary>
        public void ForceStop()
        {
            if (m_hasEnterAudioEvent && m_soundSource != null && Fabric.EventManager.Instance != null)
            {
                Fabric.EventManager.Instance.PostEvent(m_sfxEnterEventID, Fabric.EventAction.StopSound, null, m_soundSource);
            }
        }
    }
}
