/*
 * Sets the combat handler's attack type to the value chosen in the inspector each time the state
 * is entered. Nothing happens without a handler.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class SetAttackTypeStateBehaviour : CombatStateBehaviour
	{
		[SerializeField]
		private CombatHandler.AttackType m_attackType;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (combatHandler != null)
			{
				combatHandler.SetAttackType(m_attackType);
			}
		}
	}
}
