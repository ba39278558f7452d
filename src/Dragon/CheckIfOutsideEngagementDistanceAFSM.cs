/*
 * On entering the state, sends the body to the configured state, Patrol by default, when it is
 * outside its engagement distance.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	// Function: Checks if outside the engagement distance. Then changes to a state defined.
	public class CheckIfOutsideEngagementDistanceAFSM : AIStateMachineBehaviour
	{
		[Header("State settings")]
		[SerializeField] AIStateMachineBody.AIState m_statechangeIfInside = AIStateMachineBody.AIState.Patrol;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);

			if (!body.InsideEngagementDistance())
			{
				// The Follow setting casts the body to AIStateMachineBodyCompanion, so it needs a
				// companion body; Combat is called here without a broadcast argument.
				if (m_statechangeIfInside == AIStateMachineBody.AIState.Idle)
				{
					body.Idle();
				}
				else if (m_statechangeIfInside == AIStateMachineBody.AIState.Combat)
				{
					body.Combat();
				}
				else if (m_statechangeIfInside == AIStateMachineBody.AIState.Flee)
				{
					body.Flee();
				}
				else if (m_statechangeIfInside == AIStateMachineBody.AIState.Patrol)
				{
					body.Patrol();
				}
				else if (m_statechangeIfInside == AIStateMachineBody.AIState.Follow)
				{
					(body as AIStateMachineBodyCompanion).Follow();
				}
			}
		}
	}
}
