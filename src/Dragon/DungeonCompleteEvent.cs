/*
 * When triggered, writes the configured objective into player progress as the last one completed;
 * the collider and sender are not used.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Records the last completed objective.
    /// </summary>
    public class DungeonCompleteEvent : TriggerEvent
    {
        [SerializeField]
        private PlayerProgress.ObjectiveCompleted m_DungeonCompleted;

        public override void Trigger(Collider collider, GameObject sender)
        {
            DragonGlobalAccessor.PlayerProgress.SetLastObjectiveCompleted(m_DungeonCompleted);
        }
    }
}
