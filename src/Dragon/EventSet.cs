using UnityEngine;
using System.Collections.Generic;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Set of Events that can be fired.
    /// </summary>
	public class EventSet : MonoBehaviour
    {
        /// <summary>
        /// Selects which list Fire runs.
        /// </summary>
        public enum EventState
        {
            Complete,
            Uncomplete
        }

        [SerializeField]
        private string m_description;

        [SerializeField]
        private List<TriggerEvent> m_eventsComplete;

        [SerializeField]
        private List<TriggerEvent> m_eventsUncomplete;

        /// <summary>
        /// Triggers a set of event functions based on the state.
        /// </summary>
        /// <param name="state">Event State to Trigger.</param>
        public void Fire(EventState state)
        {
            switch(state)
            {
                case EventState.Complete:
                    {
                        Fire(ref m_eventsComplete);
                        break;
                    }
                case EventState.Uncomplete:
                    {
                        Fire(ref m_eventsUncomplete);
                        break;
                    }
            }
        }

        /// <summary>
        /// Fires a set of events.
        /// </summary>
        /// <param name="events">Events to Fire.</param>
        private void Fire(ref List<TriggerEvent> events)
        {
            // A null entry throws and stops the rest of the list.
            for(int i = 0; i < events.Count; i++)
            {
                // A null collider marks a scripted call, and this object is the sender.
                events[i].Trigger(null, gameObject);
            }
        }
	}
}
