/*
 * Starts or ends attacking on the combat handler when the state is entered, depending on the
 * inspector value.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class SetIsAttackingFlagStateBehaviour : CombatStateBehaviour
	{
		[SerializeField]
		private bool m_valueOnEnter;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (combatHandler != null)
			{
				if (m_valueOnEnter)
				{
					// BeginAttacking and EndAttacking run only when IsAttacking actually changes.
					// Entering an attacking state while already attacking starts nothing new.
					if (!combatHandler.IsAttacking)
					{
						combatHandler.BeginAttacking();
					}
				}
				else
				{
					if(combatHandler.IsAttacking)
					{
						combatHandler.EndAttacking();
					}
				}
			}
		}
	}
}
