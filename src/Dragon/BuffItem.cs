/*
 * Item asset holding bonus effects, an effect VFX prefab and an effect time that defaults to 10.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
  public class BuffItem : ScriptableObject , IItem
  {
    public ItemBonusEffect[] bonusEffects;
    [Space]
    public VFXObject effectVFXPrefab;
    public float effectTime = 10f;
  }
}
