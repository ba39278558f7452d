/*
 * Fires the assigned TriggerEvent each time AISpawner raises its static boss-revive event, and
 * subscribes only while enabled.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class OnBossDragonRevive : MonoBehaviour
    {
        /// <summary>
        /// Optional; when it is unassigned, revives are ignored.
        /// </summary>
        [SerializeField] private TriggerEvent m_eventOnRevive;

        private void OnEnable()
        {
            AISpawner.OnReviveBoss += AISpawner_OnReviveBossDragon;
        }

        private void OnDisable()
        {
            AISpawner.OnReviveBoss -= AISpawner_OnReviveBossDragon;
        }

        private void AISpawner_OnReviveBossDragon()
        {
            if (m_eventOnRevive != null)
            {
                m_eventOnRevive.Trigger(null, null);
            }
        }
    }
}
