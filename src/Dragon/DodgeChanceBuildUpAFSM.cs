/*
 * While the state plays, rolls at fixed intervals for a dodge whose chance is read from an
 * animation curve at the state's normalized time, and starts a dodge in a randomly picked
 * direction when a roll succeeds. Both timers are reset on entry and advanced each update, so the
 * waiting window and the intervals restart with each visit.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    // Function: This Dodge chance is based on an animation curve that will be compared with the animation time. Which means you get a higher chance of dogging at certain points
    public class DodgeChanceBuildUpAFSM : AIStateMachineBehaviour
    {
        [Header("Dodge Build up Settings")]
        [Tooltip("Animation Time when a Dodge can not be triggered.")]
        [SerializeField][Range(0, 5)] float m_timeWhenNoDodgeCanHappen;

        [Header("Dodge Direction Settings")]
        [Tooltip("Add the directions you want the character to be able to dodge toward. Add multiple of the same to change how often a direction will happen")]
        [SerializeField] AIStateMachineBody.DodgeDirection[] Directions;
        [SerializeField][Range(0, 5)] float m_timeBetweenChecks = 0.5f;
        float m_timePassed = 0;
        float m_timePassedSinceLastCheck = 0;
        [SerializeField] public AnimationCurve m_chanceOfTriggeringDodge = AnimationCurve.Linear(0, 0, 1, 1);

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            m_timePassed = 0;
            m_timePassedSinceLastCheck = 0;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateUpdate(animator, stateInfo, layerIndex);

            m_timePassed += Time.deltaTime;
            m_timePassedSinceLastCheck += Time.deltaTime;

            if (m_timePassed > m_timeWhenNoDodgeCanHappen && m_timePassedSinceLastCheck > m_timeBetweenChecks)
            {
                m_timePassedSinceLastCheck = 0;

                // With the default linear curve, a check at normalized time 0.25 passes when the
                // roll is below 0.25, roughly one check in four.
                if (Random.Range(0.0f, 1.0f) < m_chanceOfTriggeringDodge.Evaluate(stateInfo.normalizedTime))
                {
                    StartDodge();
                }
            }
        }

        void StartDodge()
        {
            // The integer Random.Range excludes its upper bound, so every index is in range; the
            // array needs at least one entry.
            AIStateMachineBody.DodgeDirection newDirection = Directions[(Random.Range(0, Directions.Length))];
            body.StartDodge((int)newDirection);
        }
    }
}
