/*
 * Posts one named Fabric event against a chosen game object, and can also stop it or set its
 * parameters. The event name becomes an ID in Awake or in SetEventName, and every later call uses
 * that cached ID. m_playFromObject defaults to this object. Subclasses reuse the ID and the target
 * through the protected fields.
 */
using UnityEngine;
using UnityEngine.Serialization;

using Fabric;


namespace Sellaren.Dragon
{
    using EventManager = Fabric.EventManager;
    public class PostFabricEvent : MonoBehaviour
    {
        public string description;

        #region fields
        [SerializeField]
        private string m_event;
        /// <summary>
        /// Stays 0 when no event name is set, so calls then post ID 0.
        /// </summary>
        protected int m_eventID;

        [SerializeField, FormerlySerializedAs("m_gameObject")]
        protected GameObject m_playFromObject;

        [SerializeField]
        private string m_parameterName;

        [SerializeField]
        private float m_parameterValue;
        #endregion

        #region methods
        private void Awake()
        {
            if (m_playFromObject == null)
            {
                // Lets the target be left unset in the inspector.
                m_playFromObject = gameObject;
            }

            if(!string.IsNullOrEmpty(m_event))
            {
                m_eventID = EventManager.GetIDFromEventName(m_event);
            }
        }

        public void PlayEvent()
        {
            EventManager.Instance.PostEvent(m_eventID, EventAction.PlaySound, m_playFromObject);
        }

        public void StopEvent()
        {
            // Unlike the other calls, stopping first checks that the manager is initialised, so it
            // does nothing when it is not.
            if (EventManager.IsInitialised())
            {
                EventManager.Instance.PostEvent(m_eventID, EventAction.StopSound, m_playFromObject);
            }
        }

        public void SetParameter(float value)
        {
            EventManager.Instance.SetParameter(m_eventID, m_parameterName, value, m_playFromObject);
        }
        /// <summary>
        /// Uses the inspector value m_parameterValue for callers that pass no argument, unlike
        /// SetParameter.
        /// </summary>
        public void SetParameterByEvent()
        {
            EventManager.Instance.SetParameter(m_eventID, m_parameterName, m_parameterValue, m_playFromObject);
        }

        public void SetEventName(string name)
        {
            m_event = name;
            // A null or empty name resets the ID to 0 instead of looking it up.
            m_eventID = string.IsNullOrEmpty(name) ? 0 : EventManager.GetIDFromEventName(name);
        }
        #endregion
    }
}
