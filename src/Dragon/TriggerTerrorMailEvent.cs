/*
 * Shows a terror mail overlay and completes as a yieldable event once the overlay closes. Trigger
 * records the mail in player progress, pushes the display menu and subscribes to its close event.
 * When the overlay closes, the hidden timed triggers fire and Complete is called.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Event for triggering terror mail display overlays.
    /// </summary>
    public class TriggerTerrorMailEvent : YieldableEvent
    {
        /// <summary>
        /// Enumeration uses the terror mail ID's localization key, "TID_TM_[Id]_[Emitter]"
        /// </summary>
        public enum TerrorMailID
        {
            /// <summary>
            /// Each entry's position is the mail index sent to progress and to the display, so
            /// TID_TM_3_HH_Boss is 2. Reordering or inserting entries changes the indices that are
            /// passed on.
            /// </summary>
            TID_TM_1_HH_Exploration,
            TID_TM_2_HH_Dungeon,
            TID_TM_3_HH_Boss,
            TID_TM_4_HH_Exploration,
            TID_TM_5_HH_Exploration,
            TID_TM_6_VM_Exploration,
            TID_TM_7_VM_Dungeon,
            TID_TM_8_VM_Boss,
            TID_TM_9_HH_Exploration,
            TID_TM_10_BB_Exploration,
            TID_TM_11_BB_Dungeon,
            TID_TM_12_BB_Boss,
            TID_TM_13_Epilogue,
        }

        [SerializeField]
        private TerrorMailID m_terrorMailID;

        [SerializeField, HideInInspector]
        private List<TimedEvent.TimedTrigger> m_onTerrorMailClosed;

        public override void Trigger(Collider collider, GameObject sender)
        {
            // Show ends are shown from awarding mechanisms. This is for safety.
            if (m_terrorMailID != TerrorMailID.TID_TM_13_Epilogue)
            {
                DragonGlobalAccessor.PlayerProgress.GotNewTerrorMail((int)m_terrorMailID);
            }

            TerrorMailDisplay display = Singleton<MenuManager>.Instance.PushMenu(typeof(TerrorMailDisplay)) as TerrorMailDisplay;
            display.ShowTerrorMail((int)m_terrorMailID, true);
            display.OnTerrorMailDisplayClosed += OnTerrorMailClosed;
        }

        private void OnTerrorMailClosed(int index)
        {
            Singleton<EventManager>.Instance.CallTimedTriggers(m_onTerrorMailClosed, gameObject);
            Complete(this);
        }
    }
}
