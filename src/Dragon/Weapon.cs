/*
 * Base weapon component that owns three damage colliders, an optional rumble profile and the
 * handler it reports hits to. Awake turns all colliders off and looks up the rumble profile.
 * Callers then enable one collider per attack, and DisableDamageCollider turns all three off. On
 * trigger contact, the hit goes to the HumanCombatHandler, and a player-owned weapon starts rumble
 * when the result reports a hit that requests it. The VFX methods take prefabs from the stats,
 * spawn them from the pool and attach them to the handler.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
  public class Weapon : MonoBehaviour , IEquippable
  {
    [SerializeField]
    protected WeaponStats m_stats;

    [SerializeField]
    protected Collider m_normalDamageCollider;
    [SerializeField]
    protected Collider m_comboDamageCollider;
    [SerializeField]
    protected Collider m_chargeDamageCollider;

    [SerializeField , RumbleProfileID]
    string m_rumbleID;

    bool m_isPlayerWeapon;
    RumbleProfile m_rumbleProfile;
    protected HumanCombatHandler m_handler;

    public WeaponStats Stats => m_stats;

    protected virtual void Awake()
    {
      // Default to no colliders
      if (m_normalDamageCollider != null) m_normalDamageCollider.enabled = false;
      if (m_comboDamageCollider != null) m_comboDamageCollider.enabled = false;
      if (m_chargeDamageCollider != null) m_chargeDamageCollider.enabled = false;

      // A null or empty ID leaves m_rumbleProfile null, which makes ActivateRumble do nothing.
      if( !string.IsNullOrEmpty( m_rumbleID ) )
      {
        m_rumbleProfile = RumbleLibrary.GetProfileFromIdentifier( m_rumbleID );
      }
    }

    public void SetHandler(HumanCombatHandler handler)
    {
      m_handler = handler;
    }

    public void SetPlayerOwned()
    {
      m_isPlayerWeapon = true;
    }

    void OnTriggerEnter(Collider other)
    {
      // Contacts that happen before SetHandler is called are ignored.
      if (m_handler == null) return;
      var hitData = m_handler.Hit(other);

      // If this is our own weapon and it has hit an enemy, let's start some rumble
      if( m_isPlayerWeapon && hitData.hit && hitData.rumble )
      {
        ActivateRumble();
      }
    }

    /// <summary>
    /// These methods, and DisableDamageCollider, expect all three colliders to be assigned.
    /// </summary>
    public void EnableNormalDamageCollider()
    {
      m_normalDamageCollider.enabled = true;
    }
    public void EnableComboDamageCollider()
    {
      m_comboDamageCollider.enabled = true;
    }
    public void EnableChargeDamageCollider()
    {
      m_chargeDamageCollider.enabled = true;
    }

    public void DisableDamageCollider()
    {
      m_normalDamageCollider.enabled = false;
      m_comboDamageCollider.enabled = false;
      m_chargeDamageCollider.enabled = false;
    }

    public int GetDamage(int comboLevel)
    {
      // For example, baseDamage 10 with a multiplier of 1.25 gives 12.5, which Mathf.RoundToInt
      // rounds to the even value 12.
      return Mathf.RoundToInt(m_stats.baseDamage * m_stats.GetComboDamageMultiplier(comboLevel));
    }

    public virtual void ShowChargeAttackVFX()
    {
      ShowVFX(m_stats.chargeAttackVFXPrefab);
    }

    public virtual void ShowComboVFX(int comboLevel)
    {
      ShowVFX(m_stats.GetComboVFXPrefab(comboLevel));
    }

    public void ShowSprintAttackVFX()
    {
      ShowVFX(m_stats.sprintAttackVFXPrefab);
    }

    void ShowVFX(VFXObject prefab)
    {
      // Returns without effect when no pool instance exists yet or the prefab is unset.
      if (!VFXPool.HasInstance || prefab == null) return;
      var vfx = VFXPool.Instance.GetFromPool(prefab, true);
      if (vfx != null)
      {
        // Without a handler, the effect keeps the transform it had when it came from the pool.
        if(m_handler != null)
        {
          vfx.transform.SetParent(m_handler.transform);
          vfx.transform.localPosition = Vector3.zero;
          vfx.transform.localRotation = Quaternion.identity;
        }
        vfx.Play();
      }
    }

    #region IEquippable
    public Transform GetTransform() { return transform; }
    public Mesh GetMesh() { return null; }
    public Material GetMaterial() { return null; }
    #endregion

    void ActivateRumble()
    {
      if( m_rumbleProfile != null )
      {
        // Rumble always targets the Human exploration character, whoever owns the weapon.
        GlobalAccessor.InputManager.StartRumbleWithProfile( m_rumbleProfile , ExplorationCharacterType.Human );
      }
    }
  }
}
