/*
 * Armour data asset that supplies a mesh and material for mesh-swap slots, bonus effects, a heart
 * count and per-damage-type multipliers. GetTransform returns null, so an EquipmentSlot that is
 * not in mesh-swap mode attaches nothing for this armour.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
  [CreateAssetMenu(menuName = "Dragon/Items/Armour Stats")]
  public class ArmourStats : CXScriptableObject , IEquippable
  {
    public Mesh mesh;
    public Material material;

    [Space]
    public ItemBonusEffect[] bonusEffects;

    public int numberOfHearts = 1;

    /// <summary>
    /// Every physical and elemental modifier defaults to 1f.
    /// </summary>
    [Header("Physical Resistances")]
    public float lightPhysicalDamageModifier = 1f;
    public float heavyPhysicalDamageModifier = 1f;
    public float axeDamageModifier = 1f;
    public float hammerDamageModifier = 1f;
    public float swordDamageModifier = 1f;

    [Header("Elemental Resistances")]
    public float fireDamageModifier = 1f;
    public float iceDamageModifier = 1f;
    public float electricityDamageModifier = 1f;
    public float poisonDamageModifier = 1f;

    #region IEquippable
    public Mesh GetMesh() { return mesh; }
    public Material GetMaterial() { return material; }
    /// <summary>
    /// A null transform makes EquipmentSlot.Equip skip the reparenting branch.
    /// </summary>
    public Transform GetTransform() { return null; }
    #endregion
  }
}
