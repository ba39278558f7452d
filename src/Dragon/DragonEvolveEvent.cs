/*
 * Stores the configured dragon stage in player progress, then calls the game's evolve switch, so
 * the switch runs after the new stage is set.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Triggers a dragon stage change.
    /// </summary>
    public class DragonEvolveEvent : TriggerEvent
    {
        [SerializeField]
        private DragonStage m_DragonStage;
        public override void Trigger(Collider collider, GameObject sender)
        {
            DragonGlobalAccessor.PlayerProgress.SetCurrentDragonStage(m_DragonStage);
            DragonGlobalAccessor.DragonGame.SwitchDragonEvolve();
        }

        
    }
}
