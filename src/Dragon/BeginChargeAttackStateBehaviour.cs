/*
 * Tells the assigned combat handler to begin a charge attack when the state is entered. Nothing
 * happens if no handler is set.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class BeginChargeAttackStateBehaviour : CombatStateBehaviour
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (combatHandler != null)
			{
				combatHandler.BeginChargeAttack();
			}
		}
	}
}
