/*
 * Shows the unlocked-airstrike banner for the configured airstrike type through the game UI
 * manager, with a delay of m_delayToShow (2 by default); skipped while the UI manager is null.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class TriggerAirstrikeBannerEvent : TriggerEvent
    {
        [SerializeField]
        private AirstrikeType m_type;

        [SerializeField]
        private float m_delayToShow = 2.0f;

        public override void Trigger(Collider collider, GameObject sender)
        {
            if (DragonGlobalAccessor.DragonGameUIManager != null)
            {
                DragonGlobalAccessor.DragonGameUIManager.ShowBannerUnlockedAirstrike(m_type, m_delayToShow);
            }
        }
    }
}
