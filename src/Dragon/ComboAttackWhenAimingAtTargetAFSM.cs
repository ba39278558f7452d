/*
 * Starts a combo attack of m_comboLevel on every frame of its state in which the body reports it
 * is aiming at its target, with no interval or chance gate.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
  public class ComboAttackWhenAimingAtTargetAFSM : AIStateMachineBehaviour
  {
        [Header("Combo Settings")]
        [Tooltip("What Combo Level the attack will have")]
        [Range(0, 3)]
        [SerializeField]
        private int m_comboLevel;

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
      base.OnStateUpdate(animator, stateInfo, layerIndex);
      if (body.IsAimingAtTarget())
      {
                body.ComboAttack(m_comboLevel);
      }
    }
  }
}
