using UnityEngine;

namespace Sellaren.Dragon
{
  /// <summary>
  /// Adds a loot mapping for player-owned dragon defence items.
  /// </summary>
  public class PlayerDragonDefenceStats : DragonDefenceStats
  {
    [Header("Item Library")]
    public LootSystem.LootItem lootItemType;
  }
}
