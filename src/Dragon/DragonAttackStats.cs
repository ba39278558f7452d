/*
 * Dragon attack asset that extends AttackStats with an element type and a physical attack damage.
 * Its IEquippable methods return null for the transform, mesh and material.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
  /// <summary>
  /// Attack stats for the dragons
  /// </summary>
  [CreateAssetMenu(menuName = "Dragon/Combat/Dragon Attack Stats")]
  public class DragonAttackStats : AttackStats , IEquippable
  {
    public DragonElementType elementType;
    [Header("Dragon Specific")]
    public float physicalAttackDamage = 10f;

    public Transform GetTransform() { return null; }
    public Mesh GetMesh() { return null; }
    public Material GetMaterial() { return null; }
  }
}
