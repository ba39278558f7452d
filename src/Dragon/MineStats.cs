using System;
using UnityEngine;

namespace Sellaren.Dragon
{
  /// <summary>
  /// Stats relating to the explosive mines
  /// </summary>
  [CreateAssetMenu(menuName = "Dragon/Items/Mine Stats")]
  public class MineStats : CXScriptableObject
  {
    /// <summary>
    /// Holds the damage settings that apply when a mine is triggered.
    /// </summary>
    [Serializable]
    class TriggerInfo
    {
      [Space]
      public VFXObject vfxPrefab;
      public DamageInfo damageInfo = new DamageInfo();
    }
    [Header("Damage Data")]
    [SerializeField]
    TriggerInfo m_triggerInfo;

    public int baseDamage = 10;

    public DamageInfo GetDamageInfo()
    {
      return m_triggerInfo.damageInfo;
    }
  }
}
