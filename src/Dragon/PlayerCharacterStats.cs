using UnityEngine;

namespace Sellaren.Dragon
{
  /// <summary>
  /// Stats that apply to both players and menu items
  /// </summary>
  public class PlayerCharacterStats : CharacterStats
  {
    [Header("Player")]
    [Tooltip("Modify at your own risk as this value is tied to animation times")]
    public float chargeAttackTriggerTime = 0.2f;
  }
}
