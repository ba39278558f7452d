using UnityEngine;

namespace Sellaren.Dragon
{
  /// <summary>
  /// Collection of shared shield stats
  /// </summary>
  [CreateAssetMenu(menuName = "Dragon/Items/Shield Stats")]
  public class ShieldStats : CXScriptableObject
  {
    public bool blockAllDamageFromPhysicalAttacks = false;
    [EnumFlags]
    public ElementalType blockElementalTypes;

    [SerializeField]
    string m_sndBlockedHitEvent;
    [HideInInspector]
    public int sndBlockedHitEventID;

    [Range(0f, 1f)]
    public float baseResistDamage = 0.5f;
    public bool canDeflectPhysicalAttacks = true;
  }
}
