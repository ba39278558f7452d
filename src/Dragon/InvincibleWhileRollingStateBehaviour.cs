/*
 * Makes the combat handler invincible during one window of the roll animation.
 * InvincibilityRollingTime.x is the window's start and .y its end, both in normalised state time.
 * All three callbacks are skipped without a handler.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class InvincibleWhileRollingStateBehaviour : CombatStateBehaviour
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if(combatHandler == null)
			{
				return;
			}

			// Invincible from the first frame only when the window starts at 0. Otherwise the flag
			// is cleared until the window opens.
			combatHandler.SetInviniciblityFlag(Mathf.Approximately(combatHandler.InvincibilityRollingTime.x, 0.0f));
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if(combatHandler == null)
			{
				return;
			}

			// For a window of (0.2, 0.6): at time 0.1 the flag stays false, at 0.3 it becomes
			// true, and from 0.61 on it is false.
			if(stateInfo.normalizedTime >= combatHandler.InvincibilityRollingTime.x)
			{
				combatHandler.SetInviniciblityFlag(stateInfo.normalizedTime <= combatHandler.InvincibilityRollingTime.y);
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if(combatHandler == null)
			{
				return;
			}

			combatHandler.SetInviniciblityFlag(false);
		}
	}
}
