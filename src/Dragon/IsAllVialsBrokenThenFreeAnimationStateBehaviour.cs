/*
 * When the state exits, asks the enemy dragon's handler to check whether it is now free. The
 * handler must be assigned and must be an EnemyDragonCombatHandler, or the cast throws.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class IsAllVialsBrokenThenFreeAnimationStateBehaviour : CombatStateBehaviour
	{
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateExit(animator, stateInfo, layerIndex);

			((EnemyDragonCombatHandler)combatHandler).CheckIfFree();
		}
	}
}
