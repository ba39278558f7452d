using UnityEngine;

namespace Sellaren.Dragon
{
    // Function: Plays the trap spawning animation. Which is just a intro and outro animation for the container.

    public class ShowTrapContainerAFSM : AIStateMachineBehaviour
    {
        /// <summary>
        /// This is reset each time the state is entered.
        /// </summary>
        private bool m_hasStartedShowing;

        [SerializeField][Range(0, 1)] float m_startTime = 0;
        [SerializeField][Range(0, 1)] float m_endTime = 0.8f;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);
            m_hasStartedShowing = false;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateUpdate(animator, stateInfo, layerIndex);

            // The container is shown once, when normalizedTime reaches m_startTime. After that,
            // the hide check runs every frame.
            if (!m_hasStartedShowing)
            {
                if (stateInfo.normalizedTime >= m_startTime)
                {
                    (body as AIstateMachineBodyTrapper).ShowTrapContainer();
                    m_hasStartedShowing = true;
                }
            }
            else
            {
                // The hide call repeats on every frame past m_endTime until the state exits.
                if (stateInfo.normalizedTime >= m_endTime)
                {
                    (body as AIstateMachineBodyTrapper).HideTrapContainer();
                }
            }
        }
    }
}
