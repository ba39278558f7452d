/*
 * On entering the state, moves the body to the inspector-chosen state if it reports being
 * exhausted; otherwise the current state keeps running.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	// Function: Checks if the AI is exhausted then enter a new state
	public class CheckIfExhaustedThanChangeStateAFSM : AIStateMachineBehaviour
	{
		[Header("State Settings")]
		[Tooltip("What State you want to enter when this is true")]
		[SerializeField] AIStateMachineBody.AIState m_stateChange;

		[Header("Combat")]
		[SerializeField] bool m_broadCastCombat;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);
			// Without a body, the error names the animator's object and the check is skipped.
			if (body == null)
			{
				Debug.LogError("No brain: " + animator.name);
				return;
			}

			if (body.CheckIfExhausted())
			{
				// Follow and Puzzle settings have no branch and do nothing; the broadcast flag
				// reaches only the Combat call.
				if (m_stateChange == AIStateMachineBody.AIState.Idle)
				{
					body.Idle();
				}
				else if (m_stateChange == AIStateMachineBody.AIState.Combat)
				{
					body.Combat(m_broadCastCombat);
				}
				else if (m_stateChange == AIStateMachineBody.AIState.Flee)
				{
					body.Flee();
				}
				else if (m_stateChange == AIStateMachineBody.AIState.Patrol)
				{
					body.Patrol();
				}
			}
		}
	}
}
