using UnityEngine;

namespace Sellaren.Dragon
{
  /// <summary>
  /// Adds the armour type and loot mapping for player items.
  /// </summary>
  public class PlayerArmourStats : ArmourStats
  {
    public ArmourType armourType;

    [Header("Item Library")]
    public LootSystem.LootItem lootItemType;
  }
}
