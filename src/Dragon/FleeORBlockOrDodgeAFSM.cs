/*
 * On entering its state, picks flee, block or dodge with odds in proportion to the three inspector
 * weights. A dodge goes toward an entry drawn uniformly from Directions, so listing a direction
 * twice doubles its odds.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
  public class FleeORBlockOrDodgeAFSM : AIStateMachineBehaviour
  {

    [Header("Dodge Direction Settings")]
    [SerializeField]
    [Tooltip("Add the directions you want the character to be able to dodge toward. Add multiple of the same to change how often a direction will happen")]
    private AIStateMachineBody.DodgeDirection[] Directions;

    [SerializeField]
    private int m_fleeProcent;
    [SerializeField]
    private int m_blockProcent;
    [SerializeField]
    private int m_dodgeProcent;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
      base.OnStateEnter(animator, stateInfo, layerIndex);

      // With weights 2, 3 and 5 the draw is 0 to 9: 0 to 1 flees, 2 to 4 blocks and 5 to 9 dodges.
      var choice = Random.Range(0, m_fleeProcent + m_blockProcent + m_dodgeProcent);

      if (choice < m_fleeProcent)
      {
        body.Flee();
      }
      else if (choice >= m_fleeProcent && choice < (m_fleeProcent + m_blockProcent))
      {
        body.StartBlocking();
      }
      else
      {
        StartDodge();
      }
    }

    private void StartDodge()
    {
      // Directions must hold at least one entry whenever the dodge branch can be reached, or this
      // index lookup throws.
      AIStateMachineBody.DodgeDirection chosenDirection = Directions[Random.Range(0, Directions.Length)];
      body.StartDodge((int)chosenDirection);
    }
  }
}
