/*
 * Player weapon that replaces the charge and combo VFX with a pooled BaseDragonAttack slam when
 * the stats prefab is of that type, and otherwise falls back to the Weapon behaviour. SlamAttack
 * takes a pooled instance, sets its damage with the handler as the owner, places it at the head
 * (or at the weapon) and drops it onto the ground found by a downward raycast. The weapon VFX
 * object is hidden while a transition runs and shown again when the transition should finish.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
  public class PlayerWeapon : Weapon
  {
    [SerializeField]
    Transform m_head;
    [SerializeField]
    GameObject m_weaponVFX;

    LayerMask m_groundLayerMask;

    protected void Start()
    {
      // These static event subscriptions are removed in OnDestroy so that a destroyed weapon no
      // longer receives callbacks.
      TransitionLibrary.OnTransitionStarted += OnTransitionStarted;
      TransitionLibrary.OnTransitionShouldFinish += OnTransitionShouldFinish;
    }

    protected void OnDestroy()
    {
      TransitionLibrary.OnTransitionStarted -= OnTransitionStarted;
      TransitionLibrary.OnTransitionShouldFinish -= OnTransitionShouldFinish;
    }

    protected override void Awake()
    {
      base.Awake();

      // The ground mask is read once here and reused by every slam raycast.
      m_groundLayerMask = DragonGlobalAccessor.DragonGame.GroundLayerMask;
    }

    public override void ShowChargeAttackVFX()
    {
      var vfx = m_stats.chargeAttackVFXPrefab as BaseDragonAttack;
      if (vfx == null)
      {
        // Other weapons not using specific attack prefab just plays the base effect
        base.ShowChargeAttackVFX();
        return;
      }
      // Charge damage is the stored value rounded, with no combo multiplier, so 20.4 becomes 20.
      SlamAttack(vfx, Mathf.RoundToInt(m_stats.chargeAttackDamage), m_stats.chargeAttackDamageInfo);
    }

    public override void ShowComboVFX(int comboLevel)
    {
      var vfx = m_stats.GetComboVFXPrefab(comboLevel) as BaseDragonAttack;
      if (vfx == null)
      {
        // Other weapons not using specific attack prefab just plays the base effect
        base.ShowComboVFX(comboLevel);
        return;
      }

      // Slam/Backwards slam attacks
      SlamAttack(vfx, 
        Mathf.RoundToInt(m_stats.baseDamage * m_stats.GetComboDamageMultiplier(comboLevel)), 
        m_stats.GetComboDamageInfo(comboLevel));
    }

    void SlamAttack(BaseDragonAttack vfxPrefab, int damage, DamageInfo damageInfo)
    {
      var vfx = (BaseDragonAttack)VFXPool.Instance.GetFromPool(vfxPrefab, true);
      // Requires SetHandler to have run first, because m_handler is used here without a check.
      damageInfo.ownerOfAttack = m_handler.transform;
      vfx.SetDamageInfo(damage, damageInfo);

      // Position the slam where the player head is
      // Raycast down from there and find best point of contact for the slam

      if (m_head != null) vfx.transform.position = m_head.transform.position;
      else vfx.transform.position = transform.position;

      RaycastHit hitInfo;
      // If no ground is found below, the slam stays at the head or weapon position.
      if (Physics.Raycast(vfx.transform.position, Vector3.down, out hitInfo, Mathf.Infinity, m_groundLayerMask))
      {
        vfx.transform.position = hitInfo.point;
      }

      vfx.Play();
    }

    void OnTransitionStarted(TransitionProfile profile)
    {
      if (m_weaponVFX != null) m_weaponVFX.SetActive(false);
    }

    void OnTransitionShouldFinish(TransitionProfile profile)
    {
      if (m_weaponVFX != null) m_weaponVFX.SetActive(true);
    }
  }
}
