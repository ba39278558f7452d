/*
 * On entering its state, asks the body to dodge in the single direction set in the inspector,
 * passing the enum converted to its integer value because body.Dodge takes an int.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
  public class DodgeAFSM : AIStateMachineBehaviour
  {

    [Header("Dodge Direction Settings")]
    [SerializeField]
    [Tooltip("Add the directions you want the character to be able to dodge toward. Add multiple of the same to change how often a direction will happen")]
    private AIStateMachineBody.DodgeDirection m_direction;



    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
      base.OnStateEnter(animator, stateInfo, layerIndex);
      Dodge();
    }

    private void Dodge()
    {
        body.Dodge((int)m_direction);
    }

  }
}
