/*
 * Runs a dragon's side of combat on top of CombatHandler. Equipping sets the attack stats, which
 * drive damage, sounds and VFX prefabs, and the defence stats, which drive every resistance and
 * blocking multiplier. The attack entry points take VFX objects from VFXPool, and
 * SetupDragonAttack gives each one its spawn point, its damage from GetDamageInfo and its attack
 * layer. Tracked attack VFX stay in m_currentAttack until DeactivateAttack stops them and resets
 * the charge state; the combo, charge and end-of-attack paths call it first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class DragonCombatHandler : CombatHandler
    {
        /// <summary>
        /// Set through SetEquipment. SpitAttack and ActivateAttack return early when it is null,
        /// but the other readers assume it is set.
        /// </summary>
        [SerializeField] protected DragonAttackStats m_currentAttackStats;
        /// <summary>
        /// While this is null, every resistance getter returns 1, so the dragon takes unscaled
        /// damage.
        /// </summary>
        [SerializeField] protected DragonDefenceStats m_currentDefenceStats;
        /// <summary>
        /// This is the sprint damage collider, switched by PhysicalAttackStart and
        /// PhysicalAttackEnd. Start gives both this and m_rushAttack a reference to this handler.
        /// </summary>
        [SerializeField] DragonPhysicalAttack m_physicalAttack;
        [SerializeField] DragonPhysicalAttack m_rushAttack;
        /// <summary>
        /// SetupDragonAttack picks a spawn point by combo level: levels 3 and 2 have their own
        /// points, and every other level uses the combo 1 point.
        /// </summary>
        [SerializeField] Transform m_vfxCombo1SpawnPoint;
        [SerializeField] Transform m_vfxCombo2SpawnPoint;
        [SerializeField] Transform m_vfxCombo3SpawnPoint;
        /// <summary>
        /// Radius of the extra overlap hit around the spawn point each time an attack is set up. A
        /// value of zero or less turns that hit off.
        /// </summary>
        [SerializeField] float m_onAttackDamageRadius = 0.5f;
        /// <summary>
        /// A mask of 0 matches no layers, so the overlap finds nothing until a layer is set.
        /// </summary>
        [SerializeField] LayerMask m_onAttackLayerMask = 0;
        [SerializeField] bool m_isFriendlyDragon;
        /// <summary>
        /// OverlapSphereNonAlloc fills at most this many entries, so one overlap damages no more
        /// than 20 colliders.
        /// </summary>
        Collider[] m_colliderCache = new Collider[20];
        int m_attackLayer;
        public override ExplorationCharacterType CharacterType
        {
            get
            {
                return ExplorationCharacterType.Dragon;
            }
        }
        /// <summary>
        /// Holds the attack VFX that DeactivateAttack will stop. It is created in Start, so any
        /// code that adds to it or reads its Count relies on Start having run.
        /// </summary>
        protected List<VFXObject> m_currentAttack;

        void Start()
        {
            if (m_physicalAttack != null)
            {
                m_physicalAttack.SetHandler(this);
            }
            if (m_rushAttack != null)
            {
                m_rushAttack.SetHandler(this);
            }

            m_currentAttack = new List<VFXObject>();

            // Every attack spawned later is put on this layer, chosen once here from
            // m_isFriendlyDragon.
            m_attackLayer = m_isFriendlyDragon ? LayerMask.NameToLayer("Player Attack") : LayerMask.NameToLayer("Enemy Attack");
        }

        public override void SetEquipment(EquipmentType type, IEquippable equipment, bool isStartingEquipment)
        {
            switch (type)
            {
                case EquipmentType.DragonAttack:
                    // The field gets whatever the cast gives, so equipment that is not
                    // DragonAttackStats leaves it null. The animator weapon type is only updated
                    // when a real stats object arrives.
                    m_currentAttackStats = equipment as DragonAttackStats;
                    if (m_currentAttackStats != null && m_animatorController != null)
                    {
                        m_animatorController.SetWeaponType((int)m_currentAttackStats.elementType);
                    }
                    break;
                case EquipmentType.DragonArmour:
                    // Armour replaces the current defence only when the cast succeeds. The old
                    // bonus effects are removed before the new ones apply, so two armours' bonuses
                    // never stack.
                    DragonDefenceStats equippableDefence = equipment as DragonDefenceStats;
                    if (equippableDefence != null)
                    {
                        if (m_currentDefenceStats != null)
                        {
                            RemoveBonusEffects(m_currentDefenceStats.bonusEffects);
                        }
                        m_currentDefenceStats = equippableDefence;
                        if (m_currentDefenceStats != null)
                        {
                            ApplyBonusEffects(m_currentDefenceStats.bonusEffects);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        protected override void SetupChargeAttack()
        {
            // Stops any attack VFX still playing, so the charge starts with an empty
            // m_currentAttack.
            if (m_currentAttack.Count > 0)
            {
                DeactivateAttack();
            }

            base.SetupChargeAttack();

            if (Fabric.FabricManager.IsInitialised())
            {
                // Starts the charge sound; ExecuteChargeAttack stops the same event ID when the
                // charge is released. All sound posting is skipped while Fabric is not
                // initialised.
                Fabric.EventManager.Instance.PostEvent(m_currentAttackStats.sndChargeEventID, Fabric.EventAction.PlaySound, this.gameObject);
            }
        }

        protected override void ExecuteChargeAttack()
        {
            base.ExecuteChargeAttack();

            if (Fabric.FabricManager.IsInitialised())
            {
                Fabric.EventManager.Instance.PostEvent(m_currentAttackStats.sndChargeEventID, Fabric.EventAction.StopSound, this.gameObject);
            }
        }

        protected override void PlayChargeAttackCancelAudio()
        {
            if (Fabric.FabricManager.IsInitialised())
            {
                Fabric.EventManager.Instance.PostEvent(m_currentAttackStats.sndChargeCancelledEventID, Fabric.EventAction.PlaySound, this.gameObject);
            }
        }

        public override void ComboAttack(int comboLevel)
        {
            // DeactivateAttack also resets m_chargeAttackState to None, so starting a combo drops
            // any charge in progress.
            if (m_currentAttack != null)
            {
                DeactivateAttack();
            }

            base.ComboAttack(comboLevel);
        }

        protected override void ShowChargeAttackChargedVFX()
        {

            if (m_stats.chargeAttackCompleteVFXPrefab != null && VFXPool.HasInstance)
            {
                // The VFX is parented to m_chargedVFXSpawnPoint with zero local offset and
                // rotation, so it follows that point as the dragon moves.
                VFXObject chargeAttack = VFXPool.Instance.GetFromPool(m_stats.chargeAttackCompleteVFXPrefab);
                chargeAttack.transform.SetParent(m_chargedVFXSpawnPoint);
                chargeAttack.transform.localPosition = Vector3.zero;
                chargeAttack.transform.localRotation = Quaternion.identity;

                chargeAttack.Play();
            }
        }

        protected override void GetDamageInfo(ref int damage, ref DamageInfo damageInfo)
        {
            float rawDamage;
            // Combo attacks and any unlisted attack type share the first branch. Example: base 10,
            // combo multiplier 1.5 and ComboDamage 1.2 give 18; with AttackStrength 1.1 the final
            // damage is RoundToInt(19.8) = 20.
            switch (m_attackType)
            {
                case AttackType.Combo:
                default:
                    // With a status component, the per-level multiplier and the ComboDamage
                    // modifier both apply.
                    if (m_status != null)
                    {
                        //Buff Damage
                        rawDamage = m_currentAttackStats.baseDamage * m_currentAttackStats.GetComboDamageMultiplier(m_comboLevel) * m_status.GetModifier(ItemBonusStat.ComboDamage);

                        //Fix Damage Info
                        damageInfo = m_currentAttackStats.GetComboDamageInfo(m_comboLevel).Copy();
                        // The status-chance scaling is applied to the object returned by Copy().
                        // The branch without a status component returns the stats' own info
                        // unchanged.
                        damageInfo.chanceForStatusEffect *= m_status.GetModifier(ItemBonusStat.StatusEffectChance);
                    }
                    else
                    {
                        rawDamage = m_currentAttackStats.baseDamage * m_currentAttackStats.GetComboDamageMultiplier(m_comboLevel);
                        damageInfo = m_currentAttackStats.GetComboDamageInfo(m_comboLevel);
                    }
                    break;
                case AttackType.Charged:
                    if (m_status != null)
                    {
                        //Buff Damage
                        rawDamage = m_currentAttackStats.chargeAttackDamage * m_status.GetModifier(ItemBonusStat.ChargeAttackDamage);

                        //Fix Damage Info
                        damageInfo = m_currentAttackStats.chargeAttackDamageInfo.Copy();
                        damageInfo.chanceForStatusEffect *= m_status.GetModifier(ItemBonusStat.StatusEffectChance);
                    }
                    else
                    {
                        rawDamage = m_currentAttackStats.chargeAttackDamage;
                        damageInfo = m_currentAttackStats.chargeAttackDamageInfo;
                    }
                    break;
                // Sprint and rush damage skip the ComboDamage and ChargeAttackDamage modifiers and
                // are scaled only by AttackStrength below.
                case AttackType.Sprint:
                    rawDamage = m_currentAttackStats.physicalAttackDamage;
                    damageInfo = m_currentAttackStats.sprintAttackDamageInfo;
                    break;
                case AttackType.Rush:
                    rawDamage = m_currentAttackStats.rushAttackDamage;
                    damageInfo = m_currentAttackStats.rushAttackDamageInfo;
                    break;
            }

            damageInfo.ownerOfAttack = transform;
            // The AttackStrength modifier is applied here, after the raw damage is picked.
            // Without a status component, the raw damage is used unscaled.
            damage = Mathf.RoundToInt(rawDamage * (m_status != null ? m_status.GetModifier(ItemBonusStat.AttackStrength) : 1f));
        }

        protected override bool IsHeavyAttack()
        {
            DamageInfo damageInfo = null;
            // Picks the same DamageInfo as GetDamageInfo for each attack type, so heaviness
            // matches the damage actually dealt. A null info counts as not heavy.
            switch (m_attackType)
            {
                case AttackType.Combo:
                default:
                    damageInfo = m_currentAttackStats.GetComboDamageInfo(m_comboLevel);
                    break;
                case AttackType.Charged:
                    damageInfo = m_currentAttackStats.chargeAttackDamageInfo;
                    break;
                case AttackType.Sprint:
                    damageInfo = m_currentAttackStats.sprintAttackDamageInfo;
                    break;
                case AttackType.Rush:
                    damageInfo = m_currentAttackStats.rushAttackDamageInfo;
                    break;
            }

            return damageInfo != null ? damageInfo.isHeavyAttack : false;
        }

        /// <summary>
        /// Returns a damage multiplier: 1 means full damage and 0 means fully blocked. A block
        /// counts only when m_isBlocking is set and IsSuccessfulBlock accepts the direction to the
        /// attacker.
        /// </summary>
        protected override float GetBlockingResistance(Transform sender, DamageInfo damageInfo)
        {
            if (m_currentDefenceStats == null)
            {
                return 1f;
            }

            if (m_isBlocking)
            {
                Vector3 toAttacker = sender.position - transform.position;
                if (IsSuccessfulBlock(toAttacker))
                {
                    // Elemental hits go to GetElementalBlockingResistance. Physical hits are fully
                    // blocked if the armour says so; otherwise they are reduced, so
                    // baseBlockingResistDamage 0.3 gives 0.7.
                    if (damageInfo.HasElementalType)
                    {
                        return GetElementalBlockingResistance(damageInfo);
                    }
                    else if (m_currentDefenceStats.blockAllDamageFromPhysicalAttacks)
                    {
                        return 0f;
                    }
                    else
                    {
                        return 1f - m_currentDefenceStats.baseBlockingResistDamage;
                    }
                }
            }

            return 1f;
        }

        protected virtual float GetElementalBlockingResistance(DamageInfo damageInfo)
        {
            if (m_currentDefenceStats == null)
            {
                return 1f;
            }

            // Element types are compared as bit flags: the test holds when every bit of the
            // incoming element is already in blockElementalTypes. With Fire|Ice blocked, a Fire
            // hit gives 0 and an Electricity hit gives 1 - baseBlockingResistDamage.
            if (m_currentDefenceStats.blockElementalTypes == (damageInfo.elementalType | m_currentDefenceStats.blockElementalTypes))
            {
                return 0f;
            }
            else
            {
                return 1f - m_currentDefenceStats.baseBlockingResistDamage;
            }
        }

        protected override float GetPhysicalResistance(DamageInfo damageInfo)
        {
            if (m_currentDefenceStats == null)
            {
                return 1f;
            }

            //HACK unique weapon resistances
            if (IsDamageOwnerPlayer(damageInfo))
            {
                Player player = damageInfo.ownerOfAttack.GetComponent<Player>();
                if (player.CharacterType == ExplorationCharacterType.Player)
                {
                    switch (player.CurrentWeaponType)
                    {
                        case PlayerWeaponType.Axe:
                            return m_currentDefenceStats.axeDamageModifier;
                        case PlayerWeaponType.Hammer:
                            return m_currentDefenceStats.hammerDamageModifier;
                        case PlayerWeaponType.Sword:
                            return m_currentDefenceStats.swordDamageModifier;
                        default:
                            break;
                    }
                }
            }

            return damageInfo.isHeavyAttack ? m_currentDefenceStats.heavyPhysicalDamageModifier : m_currentDefenceStats.lightPhysicalDamageModifier;
        }

        protected override float GetElementalResistance(DamageInfo damageInfo)
        {
            if (m_currentDefenceStats == null)
            {
                return 1f;
            }

            // Only the four single element values are matched. Any other value, such as a combined
            // flag value, takes full damage.
            switch (damageInfo.elementalType)
            {
                case ElementalType.Fire:
                    return m_currentDefenceStats.fireDamageModifier;
                case ElementalType.Ice:
                    return m_currentDefenceStats.iceDamageModifier;
                case ElementalType.Electricity:
                    return m_currentDefenceStats.electricityDamageModifier;
                case ElementalType.Poison:
                    return m_currentDefenceStats.poisonDamageModifier;
                default:
                    break;
            }

            return 1f;
        }

        /// <summary>
        /// Spawns VFX without tracking them: they are not added to m_currentAttack, so
        /// DeactivateAttack does not stop them. It returns silently when not attacking, without
        /// attack stats or without a pool.
        /// </summary>
        void SpitAttack()
        {
            if (!m_isAttacking || m_currentAttackStats == null || !VFXPool.HasInstance)
            {
                return;
            }

            if (m_attackType == AttackType.Charged)
            {
                VFXObject chargeAttack = VFXPool.Instance.GetFromPool(m_currentAttackStats.chargeAttackVFXPrefab);
                SetupDragonAttack(chargeAttack);
                chargeAttack.Play();
            }
            else
            {
                // Each element describes one projectile. The array length is how many projectiles
                // spawn for this combo level, and each vector is passed on as that projectile's
                // offset angle.
                Vector3[] info = m_currentAttackStats.GetComboAmountAndOffsetAngle(m_comboLevel);

                for (int i = 0; i < info.Length; ++i)
                {
                    VFXObject comboAttack = VFXPool.Instance.GetFromPool(m_currentAttackStats.GetComboVFXPrefab(m_comboLevel));
                    if (comboAttack == null)
                    {
                        Debug.LogError("Could not spawn spit attack from: " + this.name + "|  comboLevel: " + m_comboLevel);
                        // A failed spawn is logged and skipped, so the remaining projectiles still
                        // fire.
                        continue;
                    }

                    SetupDragonAttack(comboAttack, info[i]);
                    comboAttack.Play();
                }
            }
        }

        /// <summary>
        /// Tracked counterpart of SpitAttack: the VFX it spawns go into m_currentAttack. Failed
        /// preconditions are logged here instead of being ignored.
        /// </summary>
        void ActivateAttack()
        {
            if (!m_isAttacking || m_currentAttackStats == null || !VFXPool.HasInstance)
            {
                Debug.LogError("m_isAttacking: " + m_isAttacking + " m_currentAttackStats == null: " + (m_currentAttackStats == null) + " VFXPool.HasInstance: " + VFXPool.HasInstance);
                return;
            }

            if (m_attackType == AttackType.Charged)
            {
                ActivateChargeAttack();
            }
            else
            {
                ActivateComboAttack();
            }
        }

        void ActivateComboAttack()
        {
            VFXObject comboAttack;

            Vector3[] info = m_currentAttackStats.GetComboAmountAndOffsetAngle(m_comboLevel);
            for (int i = 0; i < info.Length; ++i)
            {                
                comboAttack = VFXPool.Instance.GetFromPool(m_currentAttackStats.GetComboVFXPrefab(m_comboLevel));
                if (comboAttack == null)
                {
                    // Stops at the first failed spawn, so later projectiles in the same combo are
                    // not created; those already added stay tracked.
                    return;
                }

                m_currentAttack.Add(comboAttack);

                SetupDragonAttack(comboAttack, info[i]);
                comboAttack.Play();
            }
        }

        protected virtual void ActivateChargeAttack()
        {
            VFXObject chargeAttack = VFXPool.Instance.GetFromPool(m_currentAttackStats.chargeAttackVFXPrefab);
            if (chargeAttack == null)
            {
                return;
            }

            m_currentAttack.Add(chargeAttack);

            SetupDragonAttack(chargeAttack);
            chargeAttack.Play();
        }

        /// <summary>
        /// Called once for each spawned VFX. Objects that are not a BaseDragonAttack get no setup,
        /// but their callers still call Play on them.
        /// </summary>
        void SetupDragonAttack(VFXObject attackVFX, Vector3 offsetAngle = default(Vector3))
        {
            if (!(attackVFX is BaseDragonAttack))
            {
                return;
            }
            BaseDragonAttack dragonAttack = ((BaseDragonAttack)(attackVFX));
            Transform vfxSpawnPoint;
            if (m_comboLevel == 3)
            {
                vfxSpawnPoint = m_vfxCombo3SpawnPoint;
            }
            else if (m_comboLevel == 2)
            {
                vfxSpawnPoint = m_vfxCombo2SpawnPoint;
            }
            else
            {
                vfxSpawnPoint = m_vfxCombo1SpawnPoint;
            }

            // No target is passed. Whether the attack uses the owner's forward comes from the
            // combo settings for the current level.
            InitialiseDragonVFX(offsetAngle, dragonAttack, vfxSpawnPoint, null, m_currentAttackStats.GetComboUseOwnerForward(m_comboLevel));

            int damage = 0;
            DamageInfo damageInfo = new DamageInfo();
            // GetDamageInfo already applies AttackStrength, so the damage is used as returned.
            GetDamageInfo(ref damage, ref damageInfo);
            damageInfo.ownerOfAttack = transform;
            dragonAttack.SetDamageInfo(damage, damageInfo);
            // Uses the friendly or enemy attack layer chosen in Start.
            dragonAttack.gameObject.layer = m_attackLayer;

            // The overlap runs once per setup call, so a combo of three projectiles checks the
            // area three times, each time with full damage.
            if (m_onAttackDamageRadius > 0)
            {
                DamageThingsAroundMe(vfxSpawnPoint, damage, damageInfo);
            }
        }

        void DamageThingsAroundMe(Transform vfxSpawnPoint, int damage, DamageInfo info)
        {
            // Non-allocating overlap into the shared cache. The returned count, at most 20, bounds
            // the loop, so stale entries past it from earlier calls are ignored.
            int colliderCount = Physics.OverlapSphereNonAlloc(vfxSpawnPoint.position, m_onAttackDamageRadius, m_colliderCache, m_onAttackLayerMask);
            for (int i = 0; i < colliderCount; ++i)
            {
                // Only the collider's own GameObject is searched, and a target with several
                // colliders in range is hit once per collider.
                IDamageable damageable = m_colliderCache[i].GetComponent<IDamageable>();
                if (damageable != null)
                {
                    damageable.OnHit(transform, damage, info);
                }
            }
        }

        protected virtual void InitialiseDragonVFX(Vector3 offsetAngle, BaseDragonAttack attack, Transform vfxSpawnPoint, Transform target, bool UseOwnerforward)
        {
            attack.Setup(vfxSpawnPoint, transform, offsetAngle, target, UseOwnerforward);
        }

        /// <summary>
        /// Stops and forgets every tracked VFX and resets the charge state. The state reset happens
        /// even when the list has not been created yet.
        /// </summary>
        protected void DeactivateAttack()
        {
            if (m_currentAttack != null)
            {
                for (int i = 0; i < m_currentAttack.Count; i++)
                {
                    m_currentAttack[i].Stop();
                }

                m_currentAttack.Clear();
            }

            m_chargeAttackState = ChargeState.None;
        }

        enum PhysicalAttack
        {
            SprintAttack,
            RushAttack
        }

        void PhysicalAttackStart()
        {
            if (m_physicalAttack != null)
            {
                m_physicalAttack.EnableDamageCollider(true);

                VFXObject physicalAttack = VFXPool.Instance.GetFromPool(m_currentAttackStats.sprintAttackVFXPrefab);
                if (physicalAttack != null)
                {
                    // The sprint VFX is parented to the dragon at zero offset, so it moves with
                    // the dragon.
                    physicalAttack.transform.SetParent(transform);
                    physicalAttack.transform.localPosition = Vector3.zero;
                    physicalAttack.transform.localRotation = Quaternion.identity;

                    // This must come before SetupDragonAttack, so GetDamageInfo uses sprint damage
                    // rather than the previous attack type.
                    SetAttackType(AttackType.Sprint);

                    m_currentAttack.Add(physicalAttack);

                    SetupDragonAttack(physicalAttack);
                    physicalAttack.Play();
                }
            }
        }

        void PhysicalAttackEnd()
        {
            if (m_physicalAttack != null)
            {
                m_physicalAttack.EnableDamageCollider(false);

                // Stops every tracked VFX, not only the sprint one.
                DeactivateAttack();
            }
        }

        void RushAttackStart()
        {
            if (m_rushAttack != null)
            {
                m_rushAttack.EnableDamageCollider(true);

                VFXObject rushAttack = VFXPool.Instance.GetFromPool(m_currentAttackStats.rushAttackVFXPrefab);
                if (rushAttack != null)
                {
                    // As with sprint, the type is set before setup. Unlike the sprint VFX, the
                    // rush VFX is not reparented here.
                    SetAttackType(AttackType.Rush);

                    m_currentAttack.Add(rushAttack);

                    SetupDragonAttack(rushAttack);
                    rushAttack.Play();
                }
            }
        }

        void RushAttackEnd()
        {
            if (m_rushAttack != null)
            {
                m_rushAttack.EnableDamageCollider(false);

                DeactivateAttack();
            }
        }

        public override void EndAttacking()
        {
            base.EndAttacking();

            // Clears the tracked VFX and turns off both damage colliders, whichever attack was
            // running.
            DeactivateAttack();

            if (m_physicalAttack != null)
            {
                m_physicalAttack.EnableDamageCollider(false);
            }
            if (m_rushAttack != null)
            {
                m_rushAttack.EnableDamageCollider(false);
            }
        }

        protected override void ShowBlockedHitVFX(VFXObject blockedHitPrefab)
        {
            if (m_currentDefenceStats != null)
            {
                // The defence stats play their own blocked-hit effect first, and the base effect
                // for blockedHitPrefab still runs after it.
                m_currentDefenceStats.PlayBlockedHit(gameObject);
            }

            base.ShowBlockedHitVFX(blockedHitPrefab);
        }
    }
}
