/*
 * On entering the state, starts a dodge in a randomly chosen configured direction, either every
 * time or only on a successful roll when the chance setting is on.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    // Function: Starts dodge state animation with a randomized directions
    public class StartDodgeRandomDirectionAFSM : AIStateMachineBehaviour
    {
        [Header("Dodge Direction Settings")]
        [Tooltip("Add the directions you want the character to be able to dodge toward. Add multiple of the same to change how often a direction will happen")]
        [SerializeField] AIStateMachineBody.DodgeDirection[] Directions;
     
        [Header("Dodge Direction Settings")]
        [SerializeField] bool m_chanceOfDodgeSetting;
        [SerializeField][Range(1, 10)] int m_chance = 5;
      
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);
            
            if (m_chanceOfDodgeSetting)
            {
                // The roll is 1 to 9, so the default 5 dodges on 5 of 9 entries and 9 or 10 always
                // dodges.
                if (Random.Range(1, 10) <= m_chance)
                {
                    StartDodge();
                }
            }
            else
            {
                StartDodge();
            }
        }

        void StartDodge()
        {
            // The upper bound of the integer Random.Range is excluded, so any index is in range;
            // an empty array has no valid index.
            AIStateMachineBody.DodgeDirection newDirection = Directions[(Random.Range(0, Directions.Length))];
            body.StartDodge((int)newDirection);
        }
    }
}
