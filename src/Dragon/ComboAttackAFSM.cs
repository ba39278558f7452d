/*
 * On entering its state, optionally ends the attack when the current enemy is outside close attack
 * range; otherwise it starts a combo attack of m_comboLevel on a chance roll.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
  public class ComboAttackAFSM : AIStateMachineBehaviour
  {
    [Header("Combo Settings")]
        [Tooltip("What Combo Level the attack will have")]
        [Range(0,3)]
        [SerializeField]
        private int m_comboLevel;
    [Header("Abort Settings")]
    [SerializeField]
    private bool m_CheckForEnemyInCloseAttackRange;

        [Tooltip("How many times on a scale to 10 it will happen")]
        [Range(0, 10)]
        [SerializeField] 
    private int m_chanceOfTriggering = 5;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
      base.OnStateEnter(animator, stateInfo, layerIndex);

      if (m_CheckForEnemyInCloseAttackRange && !body.IsCurrentEnemyInCloseAttackRange())
      {
        body.EndAttack();
        return;
      }

      // The early return skips this roll; the draw is 1 to 9, so the default 5 triggers on 5 of 9
      // entries.
      if (Random.Range(1, 10) <= m_chanceOfTriggering)
            body.ComboAttack(m_comboLevel);
    }
  }
}
