/*
 * Item asset with an effect VFX prefab and a heal amount in units. Going by its tooltip, the
 * default of 5 is one and a quarter hearts.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
  public class HealItem : ScriptableObject , IItem
  {
    [Space]
    public VFXObject effectVFXPrefab;
    [Tooltip("Amount to heal the player (1 heart is 4 units)")]
    public int healAmount = 5;
  }
}
