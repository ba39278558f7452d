/*
 * Per-character tuning asset that groups spawn, charge and death VFX, combat immunity and
 * vulnerability flags, health and hit timing, an exhaust limit and a blocking angle. It holds data
 * only, and other code reads the fields.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
  [CreateAssetMenu(menuName = "Dragon/Character/Character Stats")]
  public class CharacterStats : CXScriptableObject
  {
    [Header("VFX")]
    public VFXObject spawnVFXPrefab;
    public VFXObject chargeAttackCompleteVFXPrefab;
    public VFXObject deathVFXPrefab;

    [Header("Combat Flags")]
    public bool deflectScribberAttacks;
    public bool alwaysAvoidProjectiles;
    public bool immuneToScribblerAttacks;
    public bool immuneToPatchAttacks;
    public bool vulnerableToScribblerAttacks;
    public bool vulnerableToPatchAttacks;
    public bool immuneToStatusEffects;

    [Header("Health")]
    public int startingHearts = 5;
    public int numberOfSegmentsPerHeart = 1;
    [Range(0f, 1f)]
    [Tooltip("What percentage of maximum health constitutes a heavy hit")]
    public float heavyHitThreshold = 0.5f;
    public float invincibilityTimeAfterHit = 1f;
    /// <summary>
    /// This is a normalised window like the combo times. The default of 0 to 1 covers the whole
    /// roll.
    /// </summary>
    [MinMaxSlider(0f, 1f)]
    public Vector2 invincibleWhileRollingTime = new Vector2(0f, 1f);

    [Space]
    [Range(0f, 1f)]
    public float slowdownOnHealthRemaining = 0.1f;

    [Header("Exhaust")]
    public int exhaustLimit = 2;

    [Header("Other")]
    [Range(0f, 180f)]
    public float blockingAngle = 90f;
  }
}
