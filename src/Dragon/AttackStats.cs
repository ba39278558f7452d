/*
 * Shared attack data asset holding base damage, three combo levels and sprint, charge and rush
 * attack settings. Each combo accessor maps levels 2 and 3 to their own ComboLevel, and sends 1
 * and any other value, such as 0 or 4, to the first level. Weapon and PlayerWeapon read these
 * accessors to scale damage by combo level and to pick VFX prefabs.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Sellaren.Dragon
{
  /// <summary>
  /// Collection of shared attack stats
  /// </summary>
  public abstract class AttackStats : CXScriptableObject
  {
    public float baseDamage = 10f;

    /// <summary>
    /// Per-level combo settings, serialised inline so that each of the three fields below is edited
    /// directly on the asset.
    /// </summary>
    [Serializable]
    class ComboLevel
    {
      public bool UseOwnerForward;

      [Space]
      public VFXObject vfxPrefab;
      public DamageInfo damageInfo = new DamageInfo();
      [Space]
      public float comboDamageMultiplier = 1f;
      /// <summary>
      /// The default window runs from 70% of the way through the animation to its end.
      /// </summary>
      [MinMaxSlider(0f, 1f)]
      [Tooltip("Values are normalised (percentage through the animation)")]
      public Vector2 comboTime = new Vector2(0.7f, 1f);
      /// <summary>
      /// Defaults to one zero rotation. Because arrays are reference types, the accessor hands back
      /// this same array, so a caller that edits it also edits the asset.
      /// </summary>
      public Vector3[] projectileAngles = new[] { Vector3.zero };
    }
    [Header("Combo Data")]
    [SerializeField]
    ComboLevel m_firstComboLevel;
    [Space]
    [SerializeField]
    ComboLevel m_secondComboLevel;
    [Space]
    [SerializeField]
    ComboLevel m_thirdComboLevel;

    public DamageInfo sprintAttackDamageInfo;
    public VFXObject sprintAttackVFXPrefab;

    #region Charge
    [Header("Charge Attack")]
    public float chargeAttackDamage = 20f;
    public float chargeTime = 1f;
    public DamageInfo chargeAttackDamageInfo;
    public VFXObject chargeAttackVFXPrefab;

    [SerializeField]
    string m_sndChargeEvent;
    [HideInInspector]
    public int sndChargeEventID;
    [SerializeField]
    string m_sndChargeCancelledEvent;
    [HideInInspector]
    public int sndChargeCancelledEventID;
    #endregion

    #region Rushing
    [Header("Rush Attack")]
    [FormerlySerializedAs("RushAttackDamage")]
    public float rushAttackDamage = 20f;
    [FormerlySerializedAs("RushAttackDamageInfo")]
    public DamageInfo rushAttackDamageInfo;
    public VFXObject rushAttackVFXPrefab;
    #endregion

    /// <summary>
    /// For example, with baseDamage 10 and a second-level multiplier of 1.5, Weapon.GetDamage(2)
    /// gives 15. A call with level 0 reads the first level's multiplier.
    /// </summary>
    public float GetComboDamageMultiplier(int level)
    {
      switch (level)
      {
        case 2: return m_secondComboLevel.comboDamageMultiplier;
        case 3: return m_thirdComboLevel.comboDamageMultiplier;
        // The default label is stacked on case 1, so an out-of-range level reads the first combo
        // level instead of throwing.
        default:
        case 1: return m_firstComboLevel.comboDamageMultiplier;
      }
    }

    public Vector2 GetComboTime(int level)
    {
      switch (level)
      {
        case 2: return m_secondComboLevel.comboTime;
        case 3: return m_thirdComboLevel.comboTime;
        default:
        case 1: return m_firstComboLevel.comboTime;
      }
    }

    public VFXObject GetComboVFXPrefab(int level)
    {
      switch (level)
      {
        case 2: return m_secondComboLevel.vfxPrefab;
        case 3: return m_thirdComboLevel.vfxPrefab;
        default:
        case 1: return m_firstComboLevel.vfxPrefab;
      }
    }

    public DamageInfo GetComboDamageInfo(int level)
    {
      switch (level)
      {
        case 2: return m_secondComboLevel.damageInfo;
        case 3: return m_thirdComboLevel.damageInfo;
        default:
        case 1: return m_firstComboLevel.damageInfo;
      }
    }

    /// <summary>
    /// Returns the level's projectileAngles array, which is the only source for both how many
    /// entries there are and their values.
    /// </summary>
    public Vector3[] GetComboAmountAndOffsetAngle(int level)
    {
      switch (level)
      {
        case 2: return m_secondComboLevel.projectileAngles;
        case 3: return m_thirdComboLevel.projectileAngles;
        default:
        case 1: return m_firstComboLevel.projectileAngles;
      }
    }

    public bool GetComboUseOwnerForward(int level)
    {
      switch (level)
      {
        case 2: return m_secondComboLevel.UseOwnerForward;
        case 3: return m_thirdComboLevel.UseOwnerForward;
        default:
        case 1: return m_firstComboLevel.UseOwnerForward;
      }
    }
  }
}
