/*
 * Asks the assigned combat handler to check for a heavy attack each time the state is entered.
 * Nothing happens without a handler.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class CheckForHeavyAttackStateBehaviour : CombatStateBehaviour
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (combatHandler != null)
			{
				combatHandler.CheckForHeavyAttack();
			}
		}
	}
}
