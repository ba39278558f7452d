/*
 * Sets the combat handler's CanDodge to the inspector value when the state is entered. Nothing
 * resets it on exit.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class SetDodgeWhileAttackingFlagStateBehaviour : CombatStateBehaviour
	{
		[SerializeField]
		private bool m_valueOnEnter;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (combatHandler != null)
			{
				combatHandler.CanDodge = m_valueOnEnter;
			}
		}
	}
}
