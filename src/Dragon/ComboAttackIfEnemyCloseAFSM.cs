/*
 * While its state plays, checks once per m_timeBetweenChecks whether a target enemy is closer than
 * m_minDistance and starts a combo attack of m_comboLevel when one is. Entering restarts the
 * timer, so the first check comes a full interval after entry.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
  public class ComboAttackIfEnemyCloseAFSM : AIStateMachineBehaviour, UsesAIMovement
  {
        [Tooltip("What Combo Level the attack will have")]
        [Range(0, 3)]
        [SerializeField]
        private int m_comboLevel;

        [Header("Distance Settings")]
        [Range(0, 10)]
        [SerializeField]
        private float m_minDistance = 4;

        [Header("Time Settings")]
        [Range(0, 1)]
        [SerializeField]
        private float m_timeBetweenChecks = 1;

        private float m_timePassed;

    private AIMovement aiMovement;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
      base.OnStateEnter(animator, stateInfo, layerIndex);
      m_timePassed = 0;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
      base.OnStateUpdate(animator, stateInfo, layerIndex);
      m_timePassed += Time.deltaTime;
      // While body tests false the timer keeps growing without a reset, so the check fires on the
      // first frame body tests true.
      if (m_timePassed > m_timeBetweenChecks && body)
      {
        m_timePassed = 0;

       

                if (body.HasTargetEnemyCloserThanDistance(m_minDistance))
        {
                    body.ComboAttack(m_comboLevel);
        }
      }
    }

    public void SetAiMovement(AIMovement aiMovement)
    {
      this.aiMovement = aiMovement;
    }
  }
}
