/*
 * Fires a list of trigger events when the dragon game raises its game-over retry event. It
 * subscribes while enabled and unsubscribes when disabled; if the game is absent when it is
 * enabled, nothing is subscribed.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Triggers a game-bound <see cref="TriggerEvent"/> when the touched-on callback for
    /// the game over menu is called.
    /// </summary>
    public class OnGameOverRetryEventTrigger : MonoBehaviour
    {
        [SerializeField]
        private TriggerEvent[] m_events;

        private void OnEnable()
        {
            if (DragonGlobalAccessor.DragonGame != null)
            {
                // Removing before adding keeps the handler subscribed only once, even if OnEnable
                // runs twice without a disable in between.
                DragonGlobalAccessor.DragonGame.OnGameOverRetry -= OnGameOverRetry;
                DragonGlobalAccessor.DragonGame.OnGameOverRetry += OnGameOverRetry;
            }
        }

        private void OnDisable()
        {
            if (DragonGlobalAccessor.DragonGame != null)
            {
                DragonGlobalAccessor.DragonGame.OnGameOverRetry -= OnGameOverRetry;
            }
        }

        private void OnGameOverRetry()
        {
            if (m_events != null)
            {
                for (int index = 0; index < m_events.Length; ++index)
                {
                    if (m_events[index] != null)
                    {
                        // No collider or sender exists for a retry, so both are passed as null.
                        m_events[index].Trigger(null, null);
                    }
                }
            }
        }
    }
}
