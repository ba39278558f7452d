/*
 * While its state plays, makes at most one defensive move per visit. Every m_timeBetweenChecks it
 * tries to block or dodge according to which of m_canBlock and m_canDodge are set, and m_finished
 * stops further tries once a move starts. With both set, m_outcomebetweenBlockAndDodge splits
 * block from dodge; with only one, that option's own chance applies and a failed roll waits for
 * the next check.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class ShouldBlockORDodgeAFSM : AIStateMachineBehaviour
    {


        [Header("Block Settings")]

        [SerializeField]
        private bool m_canBlock;

        [Tooltip("How Many out of 10 will be Blocks")]
        [Range(0, 10)]
        [SerializeField]
        private int m_chanceOfTriggerBlock;

        [Header("Dodge Settings")]
        [SerializeField]
        private bool m_canDodge;

        [Tooltip("How Many out of 10 will be Dodge")]
        [Range(0, 10)]
        [SerializeField]
        private int m_chanceOfTriggerDodge;

        [Header("Dodge Direction Settings")]
        [SerializeField]
        [Tooltip("Add the directions you want the character to be able to dodge toward. Add multiple of the same to change how often a direction will happen")]
        private AIStateMachineBody.DodgeDirection[] Directions;

        [Header("Settings for when both are on")]
        [Tooltip("How Many out of 10 will be Blocks")]
        [Range(1, 9)]
        [SerializeField]
        private int m_outcomebetweenBlockAndDodge;

        [Header("Time Settings")]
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
            base.OnStateUpdate(animator, stateInfo, layerIndex);

            m_timePassed += Time.deltaTime;
            if (m_timePassed > m_timeBetweenChecks && !m_finished)
            {
                m_timePassed = 0;
                // With both flags set, every check tries something: draws from 1 up to
                // m_outcomebetweenBlockAndDodge block and higher draws dodge, so 4 gives 4 of 9
                // blocks and 5 of 9 dodges.
                if (m_canBlock && m_canDodge)
                {
                    if (Random.Range(1, 10) <= m_outcomebetweenBlockAndDodge)
                    {
                        // When CanBlock refuses, this only logs and leaves m_finished false, so
                        // the next check rolls again and may dodge instead.
                        if (body.CanBlock())
                        {
                            body.StartBlocking();
                            m_finished = true;
                        }
                        else
                            Debug.LogError("want to block but can not!");
                    }
                    else
                    {
                        StartDodge();
                        m_finished = true;
                    }
                }
                else if (m_canBlock)
                {

                    // Draws run 1 to 9, so a chance of 9 or 10 always passes; a pass that CanBlock
                    // refuses is retried at the next check.
                    if (Random.Range(1, 10) <= m_chanceOfTriggerBlock)
                    {
                        if (body.CanBlock())
                        {
                          body.StartBlocking();
                          m_finished = true;
                        }
                    }
                }
                else if (m_canDodge)
                {
                    if (Random.Range(1, 10) <= m_chanceOfTriggerDodge)
                    {
                        StartDodge();
                        m_finished = true;
                    }
                }

            }
        }

        private void StartDodge()
        {
            AIStateMachineBody.DodgeDirection chosenDirection = Directions[Random.Range(0, Directions.Length)];
            body.StartDodge((int)chosenDirection);
        }
    }
}
