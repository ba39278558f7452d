/*
 * Headgear asset with a mesh and material for mesh-swap slots, bonus effects, a headgear type, a
 * loot item entry and a heart count. Its null GetTransform means a slot that is not in mesh-swap
 * mode attaches nothing.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
  [CreateAssetMenu(menuName = "Dragon/Items/Headgear Stats")]
  public class HeadgearStats : CXScriptableObject , IEquippable
  {
    public Mesh mesh;
    public Material material;

    [Space]
    public ItemBonusEffect[] bonusEffects;

    public HeadgearType headgearType;

    [Header("Item Library")]
    public LootSystem.LootItem lootItemType;

    public int numberOfHearts = 1;

    public Transform GetTransform() { return null; }
    public Mesh GetMesh() { return mesh; }
    public Material GetMaterial() { return material; }
  }
}
