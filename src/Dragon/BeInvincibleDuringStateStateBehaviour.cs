/*
 * Makes the combat handler invincible while the animator is in this state. The flag is set on
 * enter and cleared on exit, and the handler must already be assigned because neither callback
 * checks it for null.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class BeInvincibleDuringStateStateBehaviour : CombatStateBehaviour
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			combatHandler.SetInviniciblityFlag(true);
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			combatHandler.SetInviniciblityFlag(false);
		}
	}
}
