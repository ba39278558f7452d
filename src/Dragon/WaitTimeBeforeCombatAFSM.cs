/*
 * Puts the body in Idle on entry and moves it to Combat once m_timeToAngry seconds have passed in
 * the state, or at once when the target carries a tag whose skip flag is set.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    // Function: A wait time before going into combat state. Can skip the wait for certain enemy tags
    public class WaitTimeBeforeCombatAFSM : AIStateMachineBehaviour
    {
        float m_timePassed = 0;

        [TextArea]
        [Tooltip("Doesn't do anything. Just comments shown in inspector")]
        public string Notes = "Sets the AI to be Idle and when the time has run out it starts combat";

        [Header("Time Settings")]
        [Range(0, 5)]
        [SerializeField] float m_timeToAngry = 1;

        [Header("Skip Wait if enemy is:")]
        [SerializeField] bool m_patch;
        [SerializeField] bool m_Scribbler;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            body.Idle();

            // The tag is read only when its flag is on, and then the body must have an enemy
            // target; Combat follows Idle straight away while the timer still runs.
            if (m_patch && body.GetEnemyTarget().tag == "Patch")
            {
                body.Combat();
            }

            if (m_Scribbler && body.GetEnemyTarget().tag == "Scribbler")
            {
                body.Combat();
            }

            m_timePassed = 0;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateUpdate(animator, stateInfo, layerIndex);

            m_timePassed += Time.deltaTime;

            // The timer is not reset after it fires, so Combat is called again on every update
            // once m_timeToAngry is exceeded.
            if (m_timePassed > m_timeToAngry)
            {
                body.Combat();
            }
        }
    }
}
