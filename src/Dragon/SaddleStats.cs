using UnityEngine;

namespace Sellaren.Dragon
{
  /// <summary>
  /// Saddle that is mesh swapped and adds hearts and bonuses.
  /// </summary>
  [CreateAssetMenu(menuName = "Dragon/Items/Saddle Stats")]
  public class SaddleStats : CXScriptableObject , IEquippable
  {
    public Mesh mesh;
    public Material material;

    [Space]
    public ItemBonusEffect[] bonusEffects;

    [Header("Item Library")]
    public LootSystem.LootItem lootItemType;

    public int numberOfHearts = 1;

    public Transform GetTransform() { return null; }
    public Mesh GetMesh() { return mesh; }
    public Material GetMaterial() { return material; }
  }
}
