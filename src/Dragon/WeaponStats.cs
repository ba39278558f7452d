using UnityEngine;

namespace Sellaren.Dragon
{
  /// <summary>
  /// Attack stats for the human weapons
  /// </summary>
  [CreateAssetMenu(menuName = "Dragon/Items/Weapon Stats")]
  public class WeaponStats : AttackStats
  {
    [Header("Human Specific")]
    public PlayerWeaponType weaponType;

    [Header("Item Library")]
    public LootSystem.LootItem lootItemType;

    public int weaponLevel = 1;
  }
}
