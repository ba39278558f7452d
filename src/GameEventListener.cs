/*
 * Connects a GameEvent asset to a UnityEvent: the listener is registered with the asset while
 * enabled, and each Raise invokes m_response.
 */
namespace Sellaren
{
    using UnityEngine;
    using UnityEngine.Events;

    public class GameEventListener : MonoBehaviour
    {
        public GameEvent m_event;
        public UnityEvent m_response;

        private void OnEnable()
        {
            // With no event assigned, it logs an error and stays unregistered.
            if (m_event == null)
            {
                Debug.LogError(name + " has no event assigned to GameEventListener", this);
                return;
            }

            m_event.RegisterListener(this);
        }

        private void OnDisable()
        {
            if (m_event != null)
            {
                // Unregistering on disable stops the asset from calling this listener while it is
                // disabled or after it is destroyed.
                m_event.UnregisterListener(this);
            }
        }

        public void OnEventRaised()
        {
            if (m_response != null)
            {
                m_response.Invoke();
            }
        }
    }
}
