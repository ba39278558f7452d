/*
 * While its state plays, tries once per m_timeBetweenChecks to end the body's block on a chance
 * roll, and stops trying for the rest of the visit after the first success.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
  public class EndBlockingAFSM : AIStateMachineBehaviour
  {
        [Tooltip("How many times on a scale to 10 it will happen")]
        [Range(0, 10)] 
    [SerializeField] 
    private int m_chanceOfTriggering = 5;

        [Tooltip("How many times on a per time unit it will it check")]
        [Range(0, 10)]
        [SerializeField]
    private float m_timeBetweenChecks = 1;

    private float m_timePassed;

    private bool m_finished;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

      base.OnStateEnter(animator, stateInfo, layerIndex);
      m_timePassed = 0;
      m_finished = false;

    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
            m_timePassed += Time.deltaTime;
            // The base update runs only on frames where a check fires; between checks, and after
            // m_finished is set, it is skipped.
            if (m_timePassed > m_timeBetweenChecks && !m_finished)
            {
                base.OnStateUpdate(animator, stateInfo, layerIndex);

                // The draw is 1 to 9, so the default 5 passes on 5 of 9 checks.
                if (Random.Range(1, 10) <= m_chanceOfTriggering)
                {
                    body.EndBlocking();
                    m_finished = true;
                }
                m_timePassed = 0;
            }
    }

  }
}
