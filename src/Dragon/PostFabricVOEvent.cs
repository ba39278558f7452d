/*
 * Posts a Fabric audio event from a chosen GameObject, resolving the event name to an ID once in
 * Awake. Playback is skipped while the named voice component is active. Stopping and setting
 * parameters go through the event name rather than the cached ID.
 */
using Fabric;
using UnityEngine;
using UnityEngine.Serialization;

namespace Sellaren.Dragon
{
    using EventManager = Fabric.EventManager;
    public class PostFabricVOEvent : MonoBehaviour
    {
        public string                   description;

        [SerializeField]                                    private         string              m_event;
        protected                                           int                 m_eventID;

        /// <summary>
        /// FormerlySerializedAs keeps values saved under the old field name. Awake falls back to
        /// this component's own GameObject when it is unset.
        /// </summary>
        [FormerlySerializedAs("m_gameObject"), SerializeField]
        protected                                           GameObject          m_playFromObject;

        [SerializeField]                                    private         string              m_parameterName;
        [SerializeField]                                    private         string              m_chrVOComponent;
            
        private                                             Fabric.Component    m_fabricVoComponent;

        void Awake()
        {
            if (m_playFromObject == null) m_playFromObject = gameObject;

            // When no event name is set, m_eventID keeps its default value.
            if (!string.IsNullOrEmpty(m_event)) m_eventID = EventManager.GetIDFromEventName(m_event);
            
            if (!string.IsNullOrEmpty(m_chrVOComponent))
            {
                m_fabricVoComponent = FabricManager.Instance.GetComponentByName(m_chrVOComponent);
            }
        }

        public void PlayVOEvent()
        {
            if (EventManager.Instance == null)
            {
                return;
            }
            
            // Checked only when m_chrVOComponent resolved in Awake, so an empty or unresolved name
            // never blocks playback.
            if (m_fabricVoComponent != null && m_fabricVoComponent.IsComponentActive())
            {
                Debug.Log($"{name}: Trying to play VO event {m_event} but {m_chrVOComponent} component is currently active", this);
                return;            
            }
            
            EventManager.Instance.PostEvent(m_eventID, EventAction.PlaySound, null, m_playFromObject);
        }

        public void StopEvent()
        {
            EventManager.Instance.PostEvent(m_event, EventAction.StopSound, m_playFromObject);
        }

        public void SetParameter(float value)
        {
            EventManager.Instance.SetParameter(m_event, m_parameterName, value, m_playFromObject);
        }
    }
}
