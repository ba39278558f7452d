/*
 * On entering its state, chooses between idling, a combo attack of m_comboLevel and a dodge, with
 * odds in proportion to m_Idle, m_comboAttack and m_dodgeProcent. A dodge picks uniformly from
 * Directions, so duplicate entries weight a direction.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class HobgobblerExhaustedChoiceAFSM : AIStateMachineBehaviour
    {

        [Header("Dodge Direction Settings")]
        [SerializeField]
        [Tooltip("Add the directions you want the character to be able to dodge toward. Add multiple of the same to change how often a direction will happen")]
        private AIStateMachineBody.DodgeDirection[] Directions;

        [SerializeField]
        private int m_Idle;
        [SerializeField]
        private int m_comboAttack;
        [SerializeField]
        private int m_dodgeProcent;
        [SerializeField]
        [Range(0, 3)]
        private int m_comboLevel = 3;
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            // With weights 1, 2 and 1 the draw is 0 to 3: 0 idles, 1 and 2 attack, and 3 dodges.
            var choice = Random.Range(0, m_Idle + m_comboAttack + m_dodgeProcent);

            if(choice < m_Idle)
            {
                body.Idle();
            }
            else if (choice >= m_Idle && choice < (m_Idle + m_comboAttack))
            {
                body.ComboAttack(m_comboLevel);
            }
            else
            {
                StartDodge();
            }
        }

        private void StartDodge()
        {
            // An empty Directions array makes this lookup throw once the dodge branch is taken.
            AIStateMachineBody.DodgeDirection chosenDirection = Directions[Random.Range(0, Directions.Length)];
            body.StartDodge((int)chosenDirection);
        }

    }
}
