/*
 * Tells the combat handler that the revive has ended when the animator leaves this state, if a
 * handler is set.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class OnReviveStateBehaviour : CombatStateBehaviour
	{
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if(combatHandler != null)
			{
				combatHandler.OnReviveEnd();
			}
		}	
	}
}
