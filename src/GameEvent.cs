/*
 * A ScriptableObject event asset that listeners register with; Raise calls OnEventRaised on each
 * registered listener.
 */
namespace Sellaren
{
    using System.Collections.Generic;
    using UnityEngine;

    [CreateAssetMenu(menuName = "Sellaren/Game Event")]
    public class GameEvent : ScriptableObject
    {
        private List<GameEventListener> m_listeners = new List<GameEventListener>();

        public void Raise()
        {
            // Iterates backwards so a listener that unregisters itself during its response does
            // not make the loop skip the next one.
            for (int i = m_listeners.Count - 1; i >= 0; --i)
            {
                m_listeners[i].OnEventRaised();
            }
        }

        public void RegisterListener(GameEventListener listener)
        {
            m_listeners.Add(listener);
        }

        public void UnregisterListener(GameEventListener listener)
        {
            m_listeners.Remove(listener);
        }
    }
}
