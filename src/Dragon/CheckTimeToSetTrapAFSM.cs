/*
 * On entering the state, spawns a trap when the trapper body allows one and more than
 * m_timeBetweenTraps seconds of game time have passed since this behaviour last spawned one.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    // Function: Checks of AI can trap. After set amount time.
    public class CheckTimeToSetTrapAFSM : AIStateMachineBehaviour
    {
        [SerializeField] bool m_throwingTrap;
        /// <summary>
        /// Starts at 0, so with the default 3 seconds nothing spawns until Time.time passes 3.
        /// </summary>
        private float m_timeSinceLast;
        [SerializeField][Range(0, 10)] float m_timeBetweenTraps = 3f;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            if ((body as AIstateMachineBodyTrapper).CanSpawnTrap(m_throwingTrap) && Time.time - m_timeSinceLast > m_timeBetweenTraps)
            {
                (body as AIstateMachineBodyTrapper).StartSpawnTrap();
                m_timeSinceLast = Time.time;
            }
        }
    }
}
