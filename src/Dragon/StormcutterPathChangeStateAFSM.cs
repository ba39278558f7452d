/*
 * While its state plays, watches whether the boss dragon body still has a Stormcutter path.
 * Depending on m_changeIfRunning or m_changeIfFinished, it switches the body to the AI state
 * chosen in m_state. The switch happens at most once per visit: changeAIstate sets m_done, which
 * blocks further checks until OnStateExit clears it.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
  public class StormcutterPathChangeStateAFSM : AIStateMachineBehaviour
  {
      [SerializeField]
      private AIStateMachineBody.AIState m_state;
      [SerializeField]
      private bool m_changeIfFinished;
      [SerializeField]
      private bool m_changeIfRunning;
    private bool m_done;

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
      base.OnStateUpdate(animator, stateInfo, layerIndex);
      if (!m_done)
      {
        // The cast requires body to be an AIStateMachineBodyBossDragon, and another body type
        // throws here.
        bool hasPath = ((AIStateMachineBodyBossDragon)body).HasStormcutterPath();
        // With both flags set, the state changes on the first update whatever the path status;
        // with neither set, it never changes.
        if (hasPath && m_changeIfRunning)
        {
          changeAIstate();
        }
        else if (!hasPath && m_changeIfFinished)
        {
          changeAIstate();
        }
      }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
      base.OnStateExit(animator, stateInfo, layerIndex);
      m_done = false;
    }

    private void changeAIstate()
    {

        // Cases that only log an error still reach the m_done assignment below, so they are not
        // retried during this visit.
        switch (m_state)
        {
            case AIStateMachineBody.AIState.Idle:

                body.Idle();
                break;

            case AIStateMachineBody.AIState.Patrol:

                body.Patrol();
                break;

            case AIStateMachineBody.AIState.Combat:

                body.Combat(false);
                break;

            case AIStateMachineBody.AIState.Flee:

                body.Flee();
                break;

            case AIStateMachineBody.AIState.Follow:

                body.Flee();
                break;

            case AIStateMachineBody.AIState.Puzzle:

                Debug.LogError("No Puzzles");
                break;

            case AIStateMachineBody.AIState.Dialog:

                body.Dialog();
                break;

            case AIStateMachineBody.AIState.RegionTraversal:

                Debug.LogError("No RegionTraversal");
                break;

            case AIStateMachineBody.AIState.SwitchingPlayer:

                Debug.LogError("No SwitchingPlayer");
                break;

            case AIStateMachineBody.AIState.KnockedOut:

                Debug.LogError("No KnockedOut");
                break;

            case AIStateMachineBody.AIState.Airstrike:

                Debug.LogError("No Airstrike");
                break;

            default:
                break;

        }

      m_done = true;
    }
  }
}
