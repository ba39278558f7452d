/*
 * While the state plays, rolls once per interval and, on success, sends the body back to Patrol;
 * the timer is reset on entry.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    // Function: Looks for new patrol position with chance
    public class FindNewPatrolPositionAFSM : AIStateMachineBehaviour
    {
        float m_timePassed = 0;

        [Tooltip("How many times on a scale to 10 it will happen")]
        [SerializeField][Range(0, 10)] int m_chanceOfTriggering = 5;

        [SerializeField][Range(0, 10)] float m_timeBetweenChecks = 1;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            m_timePassed = 0;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateUpdate(animator, stateInfo, layerIndex);

            m_timePassed += Time.deltaTime;

            if (m_timePassed > m_timeBetweenChecks)
            {
                // The roll is 1 to 9, so the default 5 succeeds on 5 of 9 checks, 0 never
                // succeeds, and 9 or 10 always does.
                if (Random.Range(1, 10) <= m_chanceOfTriggering)
                {
                    body.Patrol();
                }

                // Reset after every check, whether it succeeded or not, so checks stay one
                // interval apart.
                m_timePassed = 0;
            }
        }
    }
}
