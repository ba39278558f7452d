/*
 * On entering its state, draws 0 to 9 and, when the draw is below ChanceToChargedAttack, makes the
 * body charge and then release a charged attack, so 4 means 4 in 10.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
  public class ChanceToChargedAttackAFSM : AIStateMachineBehaviour
  {
      [Header("Chance Settings")]

      [Range(0, 10)]
      [SerializeField]
      private int ChanceToChargedAttack;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
      base.OnStateEnter(animator, stateInfo, layerIndex);

      if (Random.Range(0, 10) < ChanceToChargedAttack)
      {
            body.ChargeAttack();
            body.AttackCharged();
      }
        
    }


  }
}
