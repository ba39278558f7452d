/*
 * Starts, switches or stops one music event by raising MusicEvents, either when the base trigger
 * fires or when TriggerEvent is called directly. The event name becomes an ID once in Awake; with
 * no name set, both entry points do nothing. CanPlayMusic is a virtual hook that returns true here
 * and that subclasses override with their own conditions.
 */
using Fabric;
using UnityEngine;

namespace Sellaren
{
    public class MusicEventTrigger : TriggerEvent
    {
        #region fields

        [SerializeField]
        private string m_musicEvent;

        [SerializeField]
        private string m_musicComponent;

        [SerializeField]
        private bool m_isMusicStart;

        [SerializeField]
        private bool m_isMusicSwitch;

        [SerializeField]
        private bool m_isMusicStop;

        private int m_musicEventID;
        private bool m_hasValidAudioEvent;
        #endregion

        #region methods

        protected override void Awake()
        {
            base.Awake();
            // A null or empty event name leaves the ID at 0 and turns off both entry points.
            m_hasValidAudioEvent = false == string.IsNullOrEmpty(m_musicEvent);
            if (m_hasValidAudioEvent)
            {
                m_musicEventID = Fabric.EventManager.GetIDFromEventName(m_musicEvent);
            }
        }

        public override void Trigger(Collider collider, GameObject sender)
        {
            if (m_hasValidAudioEvent)
            {
                // Flags are checked in the order start, switch, stop, so only the first one set
                // acts. For example, with start and stop both set the music plays.
                if (m_isMusicStart)
                {
                    MusicEvents.PlayMusicEvent(m_musicEventID);
                }
                else if (m_isMusicSwitch && null != m_musicComponent)
                {
                    // Switching needs a component name; when the name is null the code falls
                    // through to the stop check.
                    MusicEvents.SwitchMusicComponent(m_musicEventID, m_musicComponent); 
                }
                else if (m_isMusicStop)
                {
                    MusicEvents.StopMusicEvent(m_musicEventID);
                }
            }
        }

        /// <summary>
        /// Runs the same branches as Trigger for callers that have no collider or sender.
        /// </summary>
        public void TriggerEvent()
        {
            if (m_hasValidAudioEvent)
            {
                if (m_isMusicStart)
                {
                    MusicEvents.PlayMusicEvent(m_musicEventID);
                }
                else if (m_isMusicSwitch && null != m_musicComponent)
                {
                    MusicEvents.SwitchMusicComponent(m_musicEventID, m_musicComponent);
                }
                else if (m_isMusicStop)
                {
                    MusicEvents.StopMusicEvent(m_musicEventID);
                }
            }
        }

        /// <summary>
        /// The base version always allows music; ConditionalMusicEventTrigger overrides it with
        /// dialogue checks.
        /// </summary>
        public virtual bool CanPlayMusic()
        {
            return true;
        }

        #endregion
    }
}
