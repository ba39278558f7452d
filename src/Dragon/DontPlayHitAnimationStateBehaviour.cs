/*
 * Turns off the combat handler's show-hit-animation flag while this state plays. On exit it sets
 * the flag back to true, whatever its value was before entry. Both calls are skipped without a
 * handler.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class DontPlayHitAnimationStateBehaviour : CombatStateBehaviour
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (combatHandler != null)
			{
				combatHandler.SetShowHitAnimationFlag(false);
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if(combatHandler != null)
			{
				combatHandler.SetShowHitAnimationFlag(true);
			}
		}
	}
}
