/*
 * Hands the whole configured list of dragons to player progress for saving each time it is
 * triggered, whatever collider or sender caused it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Sellaren.Dragon
{
    /// <summary>
    /// An event for freeing the dw dragons.
    /// </summary>
    public class FreeDragonUnlockEvent : TriggerEvent
    {
        [SerializeField]
        private List<FreedDragons> m_dragonsToFree = new List<FreedDragons>();

        public override void Trigger(Collider collider, GameObject sender)
        {
            DragonGlobalAccessor.PlayerProgress.SaveFreedDragons(m_dragonsToFree);
        }
    }
}
