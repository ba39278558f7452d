/*
 * Explosion tuning asset holding an explosion VFX, character tags to ignore, size, time and base
 * damage. GetDamageInfo returns the DamageInfo of its single serialised wave.
 */
using System;
using UnityEngine;

namespace Sellaren.Dragon
{
  /// <summary>
  /// Stats relating to the explosion setting off
  /// </summary>
  [CreateAssetMenu(menuName = "Dragon/Items/Explosion Stats")]
  public class ExplosionStats : CXScriptableObject
  {
    public VFXObject VFXExplotion;
    public string[] ignoredCharactersTags;

    [Serializable]
    class ExplosionWave
    {
      [Space]
      public VFXObject vfxPrefab;
      /// <summary>
      /// Initialised inline so that a newly created wave starts with a DamageInfo rather than null.
      /// </summary>
      public DamageInfo damageInfo = new DamageInfo();
    }
    [SerializeField]
    ExplosionWave m_firstWave;

    [Header("Explosion Data")]
    public float explosionSize = 5f;
    public float explosionTime = 0.1f;

    [Header ("Damage Data" )]
    public int baseDamage = 10;

    /// <summary>
    /// Always reads m_firstWave, which is the only wave this class declares.
    /// </summary>
    public DamageInfo GetDamageInfo()
    {
      return m_firstWave.damageInfo;
    }
  }
}
