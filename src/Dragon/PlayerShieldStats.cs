using UnityEngine;

namespace Sellaren.Dragon
{
  /// <summary>
  /// Adds the shield type and loot mapping for player shields.
  /// </summary>
  public class PlayerShieldStats : ShieldStats
  {
    public ShieldType shieldType;

    [Header("Item Library")]
    public LootSystem.LootItem lootItemType;
  }
}
