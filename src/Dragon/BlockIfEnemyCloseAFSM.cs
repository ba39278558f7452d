/*
 * Animator state behaviour that decides once per visit, on entry, whether it may block. If it may,
 * it checks at each m_timeBetweenChecks interval for a target enemy closer than m_minDistance, and
 * starts blocking when the body reports it can. A failed entry roll leaves every update of that
 * visit idle.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
  public class BlockIfEnemyCloseAFSM : AIStateMachineBehaviour, UsesAIMovement
  {
        [Header("Time Settings")]
        [Range(0, 1)]
        [SerializeField]
        private float m_timeBetweenChecks = 1;

        [Header("Distance Settings")]
        [Range(0, 10)]
        [SerializeField]
        private float m_minDistance = 4;

        [Header("Chance")]
        [Range(0, 10)]
        [Tooltip("How many times on a scale to 10 it will happen")]
        [SerializeField]
        private int m_chanceOfTriggering = 10;



        private float m_timePassed;

        private bool m_outCome;

    private AIMovement aiMovement;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);
            // Integer Random.Range leaves out its upper bound, so the draw is 1 to 9: the default
            // 10, and also 9, always pass, while 3 passes on 3 of 9 entries.
            m_outCome = Random.Range(1, 10) <= m_chanceOfTriggering;
            m_timePassed = 0;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateUpdate(animator, stateInfo, layerIndex);
            if (m_outCome)
            {
                m_timePassed += Time.deltaTime;
                if (m_timePassed > m_timeBetweenChecks)
                {
                    // Resetting to zero rather than subtracting drops any overshoot, so checks are
                    // never closer together than the interval.
                    m_timePassed = 0;

                    if (body.HasTargetEnemyCloserThanDistance(m_minDistance))
                    {
                        if (body.CanBlock())
                        {
                            body.StartBlocking();
                        }
                    }
                }
            }
        }

        public void SetAiMovement(AIMovement aiMovement)
        {
            this.aiMovement = aiMovement;
        }
    }
}
