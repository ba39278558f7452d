/*
 * Player dragon combat variant that calls ComboAttack(1) while not blocking and ends the attack
 * while blocking, and whose OnHit only fires the animator hit trigger, skipping any base hit
 * handling.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class BabyPatchCombatHandler : PlayerDragonCombatHandler
    {
        protected override void UpdateComboAttack()
        {
            if(!m_player.IsBlocking)
                ComboAttack(1);
            else
                EndAttacking();
        }

        public override void OnHit(Transform sender, int damage, DamageInfo damageInfo)
        {
            m_animatorController.SetHitTrigger();
        }
    }
}
