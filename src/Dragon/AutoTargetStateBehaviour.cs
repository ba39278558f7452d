/*
 * Animator state behaviour that inherits the player and AI movement references and has an
 * inspector flag, OnlyAutoTargetIfAlreadyAutoTarget, which its enter and exit callbacks test
 * together with playerMovement.
 */
using UnityEngine;

namespace Sellaren.Dragon {
	public class AutoTargetStateBehaviour : MovementStateBehaviour
	{
		[SerializeField]
		bool OnlyAutoTargetIfAlreadyAutoTarget;
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (playerMovement != null && OnlyAutoTargetIfAlreadyAutoTarget) {}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (playerMovement != null && OnlyAutoTargetIfAlreadyAutoTarget) {}
		}
	}
}
