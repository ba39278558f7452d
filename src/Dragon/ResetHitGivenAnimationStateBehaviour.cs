/*
 * Calls the combat handler's ResetHitGiven each time the state is entered. Nothing happens when no
 * handler is set.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class ResetHitGivenAnimationStateBehaviour : CombatStateBehaviour
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (combatHandler != null)
			{
                combatHandler.ResetHitGiven();
			}
		}
	}
}
