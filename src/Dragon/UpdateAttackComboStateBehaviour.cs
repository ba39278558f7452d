/*
 * Tells the combat handler that a new combo move has started, with the inspector's combo level
 * (default 1), each time the state is entered.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class UpdateAttackComboStateBehaviour : CombatStateBehaviour
	{
		[SerializeField]
		private int m_comboLevel = 1;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if(combatHandler != null)
			{
				combatHandler.StartedNewComboMove(m_comboLevel);
			}
		}
	}
}
