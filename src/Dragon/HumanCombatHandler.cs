/*
 * Handles combat for a human character: it keeps the equipped weapon, shield, armour and headgear,
 * and turns the current attack type and combo level into outgoing damage. Equipping armour or
 * headgear swaps that item's bonus effects on the character. Incoming hits are scaled by armour
 * resistances and, while blocking, by the shield. Animation-event methods (BeginStrike, EndStrike,
 * RangedAttack, EndRangedAttack) switch the weapon's damage colliders on and off and spawn pooled
 * ranged-attack VFX. Each of these reads state shared with the base handler: m_attackType,
 * m_comboLevel, m_status and m_isAttacking.
 */
using UnityEngine;
using Fabric;

namespace Sellaren.Dragon
{
    using EventManager = Fabric.EventManager;
    public class HumanCombatHandler : CombatHandler
    {
        /// <summary>
        /// Most damage, heavy-attack and charge-audio methods dereference this without a null
        /// check, so they need a weapon equipped before an attack starts.
        /// </summary>
        protected Weapon m_currentWeapon = null;
        /// <summary>
        /// While null, CanBlock returns false, blocking leaves damage unchanged and
        /// CanDeflectAttack returns true.
        /// </summary>
        private Shield m_currentShield = null;
        /// <summary>
        /// While null, both physical and elemental resistance return 1, so hits land at full
        /// strength.
        /// </summary>
        protected ArmourStats m_currentArmour = null;
        private HeadgearStats m_currentHeadgear = null;

        /// <summary>
        /// Decides whether ranged attacks go on the "Player Attack" or the "Enemy Attack" layer.
        /// </summary>
        [SerializeField] protected bool m_isFriendly = false;

        /// <summary>
        /// Supplies ranged damage, per-level multipliers, DamageInfo and the VFX prefab that
        /// RangedAttack spawns.
        /// </summary>
        [SerializeField] protected DragonAttackStats m_RangedAttacks = null;

        /// <summary>
        /// Chosen by combo level in SetupRangedAttack: level 3 uses the third point, level 2 the
        /// second, and any other level this one.
        /// </summary>
        [SerializeField] private Transform m_vfxRangedCombo1SpawnPoint;
        [SerializeField] private Transform m_vfxRangedCombo2SpawnPoint;
        [SerializeField] private Transform m_vfxRangedCombo3SpawnPoint;

        /// <summary>
        /// Holds the last pooled ranged VFX so EndRangedAttack can stop the same instance.
        /// </summary>
        private VFXObject m_CurrentRangedVFX = null;

        public override ExplorationCharacterType CharacterType
        {
            get { return ExplorationCharacterType.Human; }
        }

        /// <summary>
        /// Equipment types not handled here are ignored. Each `as` cast leaves the slot null when
        /// the item has a different class, so passing null or a mismatched item empties that slot.
        /// </summary>
        public override void SetEquipment(EquipmentType type, IEquippable equipment, bool isStartingEquipment)
        {
            switch (type)
            {
                case EquipmentType.Weapon:
                    if (m_currentWeapon != null)
                    {
                        // The outgoing weapon's collider is switched off before the field is
                        // overwritten, because afterwards nothing here can reach it.
                        m_currentWeapon.DisableDamageCollider();
                    }
                    m_currentWeapon = equipment as Weapon;
                    if (m_currentWeapon != null)
                    {
                        m_currentWeapon.SetHandler(this);

                        if (m_animatorController != null)
                        {
                            // Set up any changes to the animator controller
                            m_animatorController.SetWeaponType((int)m_currentWeapon.Stats.weaponType);
                        }
                    }
                    break;

                case EquipmentType.Shield:
                    // The shield has no bonus effects, so it is simply replaced.
                    m_currentShield = equipment as Shield;
                    break;

                case EquipmentType.Armour:
                    if (m_currentArmour != null)
                    {
                        // The old item's effects are removed before the new item's are applied, so
                        // swapping items does not stack bonuses. Unequipping only removes them.
                        RemoveBonusEffects(m_currentArmour.bonusEffects);
                    }

                    m_currentArmour = equipment as ArmourStats;
                    if (m_currentArmour != null)
                    {
                        ApplyBonusEffects(m_currentArmour.bonusEffects);
                    }
                    break;

                case EquipmentType.Headgear:
                    if (m_currentHeadgear != null)
                    {
                        RemoveBonusEffects(m_currentHeadgear.bonusEffects);
                    }

                    m_currentHeadgear = equipment as HeadgearStats;
                    if (m_currentHeadgear != null)
                    {
                        ApplyBonusEffects(m_currentHeadgear.bonusEffects);
                    }
                    break;
            }
        }

        #region Charge Attack
        /// <summary>
        /// The charge sound started here is stopped by ExecuteChargeAttack using the same event ID
        /// and game object. Sound is posted only once Fabric is initialised.
        /// </summary>
        protected override void SetupChargeAttack()
        {
            base.SetupChargeAttack();

            if (FabricManager.IsInitialised())
            {
                EventManager.Instance.PostEvent(m_currentWeapon.Stats.sndChargeEventID, EventAction.PlaySound, gameObject);
            }
        }

        protected override void ExecuteChargeAttack()
        {
            base.ExecuteChargeAttack();

            if (FabricManager.IsInitialised())
            {
                EventManager.Instance.PostEvent(m_currentWeapon.Stats.sndChargeEventID, EventAction.StopSound, gameObject);
            }
        }

        /// <summary>
        /// Cancelling uses a separate event ID. The looping charge sound is not stopped here.
        /// </summary>
        protected override void PlayChargeAttackCancelAudio()
        {
            if (FabricManager.IsInitialised())
            {
                EventManager.Instance.PostEvent(m_currentWeapon.Stats.sndChargeCancelledEventID, EventAction.PlaySound, gameObject);
            }
        }

        protected override void ShowChargeAttackChargedVFX()
        {
            if (m_stats.chargeAttackCompleteVFXPrefab != null && VFXPool.HasInstance)
            {
                VFXObject vfx = VFXPool.Instance.GetFromPool(m_stats.chargeAttackCompleteVFXPrefab, true);
                // The VFX is parented to the weapon with a zeroed local position and rotation, so
                // it follows the weapon as it animates.
                vfx.transform.SetParent(m_currentWeapon.transform);
                vfx.transform.localPosition = Vector3.zero;
                vfx.transform.localRotation = Quaternion.identity;
                vfx.Play();
            }
        }

        #endregion Charge Attack

        /// <summary>
        /// Damage is the weapon value for the attack type, scaled by the type's status modifier and
        /// then by AttackStrength, then rounded. Example: combo damage 10, ComboDamage 1.5 and
        /// AttackStrength 1.2 give 10 × 1.5 = 15, then 15 × 1.2 = 18. With a status present, the
        /// status-effect chance is scaled on the result of Copy() rather than on the weapon's own
        /// DamageInfo.
        /// </summary>
        protected override void GetDamageInfo(ref int damage, ref DamageInfo damageInfo)
        {
            float damageInFloatForm;
            switch (m_attackType)
            {
                case AttackType.Combo:
                // Any attack type without its own case, such as Into, is treated as a combo
                // attack.
                default:
                    if (m_status != null)
                    {
                        damageInFloatForm = m_currentWeapon.GetDamage(m_comboLevel) * m_status.GetModifier(ItemBonusStat.ComboDamage);
                        damageInfo = m_currentWeapon.Stats.GetComboDamageInfo(m_comboLevel).Copy();
                        damageInfo.chanceForStatusEffect *= m_status.GetModifier(ItemBonusStat.StatusEffectChance);
                    }
                    else
                    {
                        damageInFloatForm = m_currentWeapon.GetDamage(m_comboLevel);
                        damageInfo = m_currentWeapon.Stats.GetComboDamageInfo(m_comboLevel);
                    }
                    break;

                case AttackType.Charged:
                    if (m_status != null)
                    {
                        damageInFloatForm = m_currentWeapon.Stats.chargeAttackDamage * m_status.GetModifier(ItemBonusStat.ChargeAttackDamage);
                        damageInfo = m_currentWeapon.Stats.chargeAttackDamageInfo.Copy();
                        damageInfo.chanceForStatusEffect *= m_status.GetModifier(ItemBonusStat.StatusEffectChance);
                    }
                    else
                    {
                        damageInFloatForm = m_currentWeapon.Stats.chargeAttackDamage;
                        damageInfo = m_currentWeapon.Stats.chargeAttackDamageInfo;
                    }
                    break;

                case AttackType.Sprint:
                    // A sprint attack uses the weapon's base damage and no per-type status
                    // modifier or status-effect scaling. Only AttackStrength still applies below.
                    damageInFloatForm = m_currentWeapon.Stats.baseDamage;
                    damageInfo = m_currentWeapon.Stats.sprintAttackDamageInfo;
                    break;
            }

            // This is written on whichever DamageInfo was chosen. Without a status that is the
            // weapon's own instance. Receivers use it to find the attacker, for example
            // GetPhysicalResistance.
            damageInfo.ownerOfAttack = transform;
            // Without a status component the attack strength modifier counts as 1.
            damage = Mathf.RoundToInt(damageInFloatForm * ((m_status != null) ? m_status.GetModifier(ItemBonusStat.AttackStrength) : 1f));
        }

        /// <summary>
        /// Picks the DamageInfo the same way GetDamageInfo does, so "heavy" always matches the
        /// attack being dealt. A missing DamageInfo counts as light.
        /// </summary>
        protected override bool IsHeavyAttack()
        {
            DamageInfo damageInfo = null;
            switch (m_attackType)
            {
                case AttackType.Combo:
                default:
                    damageInfo = m_currentWeapon.Stats.GetComboDamageInfo(m_comboLevel);
                    break;

                case AttackType.Charged:
                    damageInfo = m_currentWeapon.Stats.chargeAttackDamageInfo;
                    break;

                case AttackType.Sprint:
                    damageInfo = m_currentWeapon.Stats.sprintAttackDamageInfo;
                    break;
            }

            return (damageInfo != null) ? damageInfo.isHeavyAttack : false;
        }

        /// <summary>
        /// Returns a damage multiplier where 1 means full damage. If the attacker is a human Player
        /// holding an axe, hammer or sword, that weapon's armour modifier is used. Any other
        /// attacker or weapon type falls back to the heavy or light physical modifier.
        /// </summary>
        protected override float GetPhysicalResistance(DamageInfo damageInfo)
        {
            if (m_currentArmour == null)
            {
                return 1f;
            }

            if (IsDamageOwnerPlayer(damageInfo))
            {
                Player player = damageInfo.ownerOfAttack.GetComponent<Player>();
                if (player.CharacterType == ExplorationCharacterType.Human)
                {
                    switch (player.CurrentWeaponType)
                    {
                        case PlayerWeaponType.Axe:
                            return m_currentArmour.axeDamageModifier;
                        case PlayerWeaponType.Hammer:
                            return m_currentArmour.hammerDamageModifier;
                        case PlayerWeaponType.Sword:
                            return m_currentArmour.swordDamageModifier;
                    }
                }
            }

            return (damageInfo.isHeavyAttack) ? m_currentArmour.heavyPhysicalDamageModifier : m_currentArmour.lightPhysicalDamageModifier;
        }

        /// <summary>
        /// Only fire, ice and electricity have armour modifiers. Any other element, including none,
        /// returns 1.
        /// </summary>
        protected override float GetElementalResistance(DamageInfo damageInfo)
        {
            if (m_currentArmour == null)
            {
                return 1f;
            }

            switch (damageInfo.elementalType)
            {
                case ElementalType.Fire:
                    return m_currentArmour.fireDamageModifier;

                case ElementalType.Ice:
                    return m_currentArmour.iceDamageModifier;

                case ElementalType.Electricity:
                    return m_currentArmour.electricityDamageModifier;

                default:
                    return 1f;
            }
        }

        /// <summary>
        /// A block counts only while blocking with a shield and when IsSuccessfulBlock accepts the
        /// direction from this character to the sender. Otherwise the result is 1.
        /// </summary>
        protected override float GetBlockingResistance(Transform sender, DamageInfo damageInfo)
        {
            if (m_isBlocking && m_currentShield != null)
            {
                //calculate the relative direction of the projectile.
                //if successful then apply damage modifiers to the projectile
                Vector3 relativeDirection = sender.position - transform.position;
                if (IsSuccessfulBlock(relativeDirection))
                {
                    if(damageInfo.HasElementalType)
                    {
                        // Check if the shield can block the elemental & physical form of attack
                        if (m_currentShield.Stats.blockElementalTypes == (damageInfo.elementalType | m_currentShield.Stats.blockElementalTypes))
                        {
                            return 0f;
                        }

                        return 1f - m_currentShield.Stats.baseResistDamage;
                    }

                    // Check that attack is physical
                    return (m_currentShield.Stats.blockAllDamageFromPhysicalAttacks) ? 0f : 1f - m_currentShield.Stats.baseResistDamage;
                }
            }

            return 1f;
        }

        protected override void HitWasDeflected()
        {
            // The blocked-attack animation is skipped while knocked out.
            if(!m_status.IsKnockedOut)
            {
                m_animatorController.AttackWasBlocked();
            }
        }

        protected override bool CanDeflectAttack()
        {
            // Without a shield every attack can be deflected. With one, the shield's setting
            // decides.
            return (m_currentShield != null) ? m_currentShield.Stats.canDeflectPhysicalAttacks : true;
        }

        public override bool CanBlock()
        {
            return (m_currentShield != null);
        }

        public override void EndAttacking()
        {
            //turn off weapon animation events if the character attacking is not the current attacker
            //because any attack will trigger the animation events to occur
            base.EndAttacking();
            // Switching the collider off here stops the weapon dealing damage once attacking ends,
            // regardless of the EndStrike event.
            DisableDamage();
        }
        
        private void DisableDamage()
        {
            if (m_currentWeapon != null)
            {
                m_currentWeapon.DisableDamageCollider();
            }
        }

        #region Animation triggers

        #region Dragon attack (ranged attack) events

        /// <summary>
        /// Sets the ranged attack VFX information.
        /// </summary>
        /// <param name="attackVFX">Attack vfx.</param>
        private void SetupRangedAttack(VFXObject attackVFX, Vector3 offsetAngle = new Vector3())
        {
            // Any VFX that is not a BaseDragonAttack gets no spawn point, damage or layer.
            if (!(attackVFX is BaseDragonAttack))
            {
                return;
            }
            BaseDragonAttack attack = (BaseDragonAttack)attackVFX;
            Transform vfxSpawnPoint;

            if (m_comboLevel == 3)
            {
                vfxSpawnPoint = m_vfxRangedCombo3SpawnPoint;
            } else if (m_comboLevel == 2)
            {
                vfxSpawnPoint = m_vfxRangedCombo2SpawnPoint;
            }
            else
            {
                vfxSpawnPoint = m_vfxRangedCombo1SpawnPoint;
            }

            attack.Setup(vfxSpawnPoint, transform, offsetAngle);
            float damageInFloatForm;
            DamageInfo damageInfo;
            // Sprint and any other unlisted type fall to the combo branch, because ranged stats
            // only define combo and charged damage.
            switch (m_attackType)
            {
                case AttackType.Combo:
                default:
                    if (m_status != null)
                    {
                        // With status present, the combo damage uses both the per-level multiplier
                        // and the status modifier.
                        damageInFloatForm = m_RangedAttacks.baseDamage * m_RangedAttacks.GetComboDamageMultiplier(m_comboLevel) * m_status.GetModifier(ItemBonusStat.ComboDamage);
                        damageInfo = m_RangedAttacks.GetComboDamageInfo(m_comboLevel).Copy();
                        damageInfo.chanceForStatusEffect *= m_status.GetModifier(ItemBonusStat.StatusEffectChance);
                    }
                    else
                    {
                        // Example: baseDamage 8 and a level-2 multiplier of 1.5 give 12 before
                        // AttackStrength.
                        damageInFloatForm = m_RangedAttacks.baseDamage * m_RangedAttacks.GetComboDamageMultiplier(m_comboLevel);
                        damageInfo = m_RangedAttacks.GetComboDamageInfo(m_comboLevel);
                    }
                    break;

                case AttackType.Charged:
                    if (m_status != null)
                    {
                        damageInFloatForm = m_RangedAttacks.chargeAttackDamage * m_status.GetModifier(ItemBonusStat.ChargeAttackDamage);
                        damageInfo = m_RangedAttacks.chargeAttackDamageInfo.Copy();
                        damageInfo.chanceForStatusEffect *= m_status.GetModifier(ItemBonusStat.StatusEffectChance);
                    }
                    else
                    {
                        damageInFloatForm = m_RangedAttacks.chargeAttackDamage;
                        damageInfo = m_RangedAttacks.chargeAttackDamageInfo;
                    }
                    break;
            }
            damageInfo.ownerOfAttack = transform;
            // This uses the same AttackStrength scaling and rounding as melee damage in
            // GetDamageInfo.
            attack.SetDamageInfo(Mathf.RoundToInt(damageInFloatForm * ((m_status != null) ? m_status.GetModifier(ItemBonusStat.AttackStrength) : 1f)), damageInfo);

            // The layer decides which side the projectile belongs to. The layer names must exist
            // in the project, because NameToLayer returns -1 for unknown names.
            attack.gameObject.layer = (m_isFriendly) ? LayerMask.NameToLayer("Player Attack") : LayerMask.NameToLayer("Enemy Attack");
        }

        /// <summary>
        /// Spawns the charge-attack prefab for every combo level. Only the spawn point and damage
        /// differ by level. Without a VFX pool nothing is spawned.
        /// </summary>
        void RangedAttack()
        {
            if (!VFXPool.HasInstance)
            {
                return;
            }
            m_CurrentRangedVFX = VFXPool.Instance.GetFromPool(m_RangedAttacks.chargeAttackVFXPrefab, true);
            SetupRangedAttack(m_CurrentRangedVFX);
            m_CurrentRangedVFX.Play();
        }

        void EndRangedAttack()
        {
            // Stops the instance stored by the last RangedAttack, so that event must fire first.
            m_CurrentRangedVFX.Stop();
        }
       #endregion Dragon attack (ranged attack) events

        #region Human attack events

        void BeginStrike()
        {
            // Strike events that arrive while this character is not attacking are ignored.
            if (!m_isAttacking)
            {
                return;
            }

            if (m_currentWeapon != null)
            {
                // Each attack type pairs its own VFX with its own damage collider. Combo and any
                // unlisted type use the combo-level VFX.
                switch (m_attackType)
                {
                    case AttackType.Combo:
                    default:
                        m_currentWeapon.ShowComboVFX(m_comboLevel);
                        m_currentWeapon.EnableComboDamageCollider();
                        break;

                    case AttackType.Charged:
                        m_currentWeapon.ShowChargeAttackVFX();
                        m_currentWeapon.EnableChargeDamageCollider();
                        break;

                    case AttackType.Sprint:
                        m_currentWeapon.ShowSprintAttackVFX();
                        m_currentWeapon.EnableNormalDamageCollider();
                        break;
                }
            }
        }

        void EndStrike()
        {
            // The collider turned on in BeginStrike is switched off here at the end of the swing.
            DisableDamage();
        }

        #endregion Human attack events

        #region Human blocking

        protected override void ShowBlockedHitVFX(VFXObject blockedHitPrefab)
        {
            if (m_currentShield != null)
            {
                // The shield plays its own blocked-hit feedback before the base handler shows the
                // given prefab.
                m_currentShield.PlayBlockedHit();
            }
            base.ShowBlockedHitVFX(blockedHitPrefab);
        }

        #endregion Human blocking
        #endregion Animation Triggers
    }
}
