/*
 * Drives combat for the player-controlled dragon. Each frame Update reads input and moves between
 * starting an attack, chaining combo levels, holding to charge and releasing a charged attack,
 * with m_chargeTimer shared across these stages. Equipping a dragon attack sets the current
 * element, which updates the elemental material, plays an element sound and changes elemental
 * resistances. Ranged VFX are aimed at the first enemy, puzzle target or destructible found ahead.
 * Knockout starts a revive coroutine, and trapping saves health so it can be restored later.
 * Handlers subscribed in Awake are removed again in OnDestroy.
 */
using UnityEngine;
using System.Collections;

namespace Sellaren.Dragon
{
    public class PlayerDragonCombatHandler : DragonCombatHandler
    {
        /// <summary>
        /// Set in Awake by casting m_stats, so the stats asset must be PlayerCharacterStats or
        /// Awake throws InvalidCastException.
        /// </summary>
        protected PlayerCharacterStats m_playerStats;

        private DragonInputManager m_inputManager;
        protected Player m_player = null;
        /// <summary>
        /// Used both for the hold time that turns a combo into a charge and for charge progress. It
        /// is reset when an attack starts, in SetupChargeAttack, and when the button is released.
        /// </summary>
        private float m_chargeTimer = 0f;
        /// <summary>
        /// Cleared in SetupChargeAttack and set in ExecuteChargeAttack, so releasing the button
        /// executes a charge only once.
        /// </summary>
        private bool m_executingChargeAttack = false;
        private int m_enemyLayerMask;
        private int m_targetPuzzleLayerMask;
        private int m_destructibleLayerMask;
        /// <summary>
        /// Serves as both the sphere radius and how far ahead of the spawn point the sphere's
        /// centre sits.
        /// </summary>
        private float m_autoTargetDetectionRadius = 10f;
        /// <summary>
        /// Reused for every query without allocating. OverlapSphereNonAlloc stores at most 20
        /// colliders in it.
        /// </summary>
        private Collider[] m_detectedEnemiesToShoot = new Collider[20];

        [SerializeField] private PatchTrap m_trap;
        /// <summary>
        /// Health saved when trapped, so TrapDestroyed can restore it on revive.
        /// </summary>
        private int m_trappedHealth;

        [SerializeField] private AnimateMaterialProperty m_pulseEvent;
        
        /// <summary>
        /// Set only in SetupPulseEvent, so it stays null, and no material is tinted, when no pulse
        /// event is assigned.
        /// </summary>
        private Material m_elementalMaterial;

        /// <summary>
        /// Stored as a single-bit flag built in SetEquipment.
        /// </summary>
        private ElementalType m_currentElementalType;

        private int m_shaderUseFirePropertyID;
        private int m_shaderUseLightningPropertyID;

        [Header("Elemental Sound")]
        [SerializeField] private PostFabricEvent m_sndElecElement;
        [SerializeField] private PostFabricEvent m_sndFireElement;
        [SerializeField] private PostFabricEvent m_sndIceElement;

        protected override void Awake()
        {
            base.Awake();

            m_inputManager = DragonGlobalAccessor.DragonInputManager;
            m_player = GetComponent<Player>();
            m_playerStats = (PlayerCharacterStats)m_stats;

            // Each mask has one bit, so each query matches exactly one layer.
            m_enemyLayerMask = 1 << LayerMask.NameToLayer("Enemy");
            m_targetPuzzleLayerMask = 1 << LayerMask.NameToLayer("PuzzleTarget");
            m_destructibleLayerMask = 1 << LayerMask.NameToLayer("Destructible");

            if (m_pulseEvent != null)
            {
                SetupPulseEvent();
            }

            if (DragonGlobalAccessor.PlayerProgress != null)
            {
                DragonGlobalAccessor.PlayerProgress.OnUnlockedHearts += OnUnlockedHearts;
            }

            // Every death starts a new resurrection coroutine.
            OnDeath += StartResurrection;
            DragonGlobalAccessor.DragonGame.OnGamePaused += this.OnGamePaused;
            

        }
        private void OnGamePaused(bool changingPauseMenu)
        {
            // Pausing ends any attack in progress.
            EndAttacking();
        }

        private void OnDestroy()
        {
            //has it's on in one point of destroy events so should be removed in another.
            if (DragonGlobalAccessor.PlayerProgress != null)
            {
                DragonGlobalAccessor.PlayerProgress.OnUnlockedHearts -= OnUnlockedHearts;
            }
            OnDeath -= StartResurrection;
            DragonGlobalAccessor.DragonGame.OnGamePaused -= OnGamePaused;
        }

        IEnumerator Resurrection()
        {
           // Runs while knocked out and no trap is active, so an active trap halts revival. Revive
           // time builds up only during Exploration frames. Once it exceeds m_reviveTimer the
           // player is healed and the timer resets. Example: with a timer of 3, healing happens on
           // the first frame past 3 s of exploration.
           while (IsKnockedOut() && (m_trap == null || !m_trap.isActiveAndEnabled))
           {
                if(DragonGlobalAccessor.DragonGame.CurrentCombatState == CombatState.Exploration)
                {
                    m_currentReviveTime += Time.deltaTime;
                    if (m_currentReviveTime > m_reviveTimer)
                    {
                        m_player.Heal(DragonGlobalAccessor.DragonGame.ReviveHealth);
                        m_currentReviveTime = 0;
                    }
                }
               yield return null;
           }
        }


        void StartResurrection()
        {
            StartCoroutine(Resurrection());
        }

        protected override void SetStartingHealth()
        {
            // Hearts come from the stats, and health starts at the full maximum.
            MaxHearts = m_stats.startingHearts;
            CurrentHealth = MaxHealth;
        }

        public override void SetEquipment(EquipmentType type, IEquippable equipment, bool isStartingEquipment)
        {
            //During startup this will be called immediately. We just want to ignore the first equipment change of attacks.
            base.SetEquipment(type, equipment, isStartingEquipment);
            
            if(type == EquipmentType.DragonAttack)
            {
                // Turns the element index from the attack stats into a flag. Example: index 2
                // becomes 1 << 2 = 4. The base call runs first, and this value is read from
                // m_currentAttackStats after it.
                ElementalType newElementalType = (ElementalType)(1 << (int)m_currentAttackStats.elementType);
                if (newElementalType == m_currentElementalType)
                {
                    // Re-equipping the same element changes no material, plays no sound and
                    // triggers no pulse.
                    return;
                }

                m_currentElementalType = newElementalType;

                if (m_elementalMaterial != null)
                {
                    switch (m_currentElementalType)
                    {
                        case ElementalType.Fire:
                            m_elementalMaterial.SetFloat(m_shaderUseFirePropertyID, 1f);
                            m_elementalMaterial.SetFloat(m_shaderUseLightningPropertyID, 0f);
                            if (m_sndFireElement != null)
                            {
                                m_sndFireElement.PlayEvent();
                            }
                            break;
                        case ElementalType.Ice:
                            m_elementalMaterial.SetFloat(m_shaderUseFirePropertyID, 0f);
                            m_elementalMaterial.SetFloat(m_shaderUseLightningPropertyID, 0f);
                            if (m_sndIceElement != null)
                            {
                                m_sndIceElement.PlayEvent();
                            }
                            break;
                        case ElementalType.Electricity:
                            m_elementalMaterial.SetFloat(m_shaderUseFirePropertyID, 0f);
                            m_elementalMaterial.SetFloat(m_shaderUseLightningPropertyID, 1f);
                            if (m_sndElecElement != null)
                            {
                                m_sndElecElement.PlayEvent();
                            }
                            break;
                        default:
                            break;
                    }
                }
                
                // Starting equipment still sets the material and plays the sound, but does not
                // pulse.
                if (m_pulseEvent != null && !isStartingEquipment)
                {
                    m_pulseEvent.Animate();
                }
            }
        }

        private void OnUnlockedHearts(int amount)
        {
            // Unlocking hearts refills health to the new maximum.
            CurrentHealth = MaxHealth;
        }
        
        #region Input handle
        void Update()
        {
            
            // No input is read while the controller is switching or the player is not in control.
            if (m_player.CurrentlySwitchingController || !m_player.IsPlayerControlled)
            {
                return;
            }

            // Pressing attack cancels all hold buttons before it is handled as an attack.
            if (m_inputManager.attackWasPressed)
            {
                m_inputManager.CancelAllHoldButtons();
            }


            if (!m_isAttacking)
            {
                if (m_inputManager.attackWasPressed)
                {
                    // A new attack resets the hold timer so earlier holds cannot trigger a charge.
                    m_chargeTimer = 0f;
                    m_animatorController.Attack();
                }
                else if (m_inputManager.attackWasReleased)
                {
                    m_animatorController.EndAttack();
                }
            }
            else
            {
                // During the Into state, holding the button starts a charge. Letting go cancels it
                // and resets the timer.
                if (m_attackType == AttackType.Into)
                {
                    if (m_inputManager.attackPressed)
                    {
                        StartChargeAttack();
                    }
                    else
                    {
                        m_chargeTimer = 0f;
                        m_animatorController.CancelChargeAttack(true);
                    }
                }
                else
                {
                    switch (m_attackType)
                    {
                        case AttackType.Combo:
                            if (m_inputManager.attackWasPressed)
                            {
                                UpdateComboAttack();
                            }
                            else if (m_inputManager.attackPressed)
                            {
                                // Holding past chargeAttackTriggerTime turns a combo into a
                                // charge. Example: 0.4 s is about 24 frames at 60 fps.
                                m_chargeTimer = m_chargeTimer + Time.deltaTime;
                                if (m_chargeTimer > m_playerStats.chargeAttackTriggerTime)
                                {
                                    StartChargeAttack();
                                }
                            }
                            else
                            {

                                m_chargeTimer = 0f;
                                m_animatorController.CancelChargeAttack();
                            }
                            break;

                        case AttackType.Charged:
                            if (m_inputManager.attackPressed)
                            {
                                // The charge only advances while the button is held. Releasing it
                                // executes once, guarded by m_executingChargeAttack.
                                UpdateChargeAttack(false);
                            }
                            else if (m_inputManager.attackWasReleased)
                            {
                                m_chargeTimer = 0f;
                                if (!m_executingChargeAttack)
                                {
                                    ExecuteChargeAttack();

                                }
                            }
                            break;
                    }
                }
            }
        }
        #endregion Input handle
        #region Charge Attack
        protected override void ExecuteChargeAttack()
        {
            base.ExecuteChargeAttack();
            // A fully charged attack goes to the heavy-attack check. Releasing early falls back to
            // a level-1 combo.
            if (m_chargeAttackState == ChargeState.Charged)
            {
                CheckForHeavyAttack();
            }
            else
            {
                ComboAttack(1);
            }
            m_executingChargeAttack = true;
        }

        void UpdateChargeAttack(bool setAttackTrigger)
        {
            switch (m_chargeAttackState)
            {
                case ChargeState.None:
                    break;
                case ChargeState.Charging:
                    // If the attack type has left Charged, the charge is dropped and the timer
                    // reset.
                    if (m_attackType != AttackType.Charged)
                    {
                        m_chargeTimer = 0;
                        SetChargeAttackState(ChargeState.None);
                        return;
                    }
                    m_chargeTimer = m_chargeTimer + Time.deltaTime;
                    // The required time is chargeTime scaled by the ChargeAttackTime modifier.
                    // Example: 1.0 × 0.8 gives 0.8 s.
                    if (m_chargeTimer >= (m_currentAttackStats.chargeTime * m_status.GetModifier(ItemBonusStat.ChargeAttackTime)))
                    {
                        SetChargeAttackState(ChargeState.Charged);
                    }
                    break;
                case ChargeState.Charged:
                    break;
            }
        }

        protected override void SetupChargeAttack()
        {
            base.SetupChargeAttack();
            m_chargeTimer = 0f;
            m_executingChargeAttack = false;
        }

        protected virtual void UpdateComboAttack()
        {
            // Combo input is ignored while animator layer 0 is in a transition.
            if (m_animatorController.IsInTransition(0))
            {
                return;
            }

            float normalisedTimeIntoCurrentAnim = m_animatorController.GetCurrentStateNormalisedTime(0);
            Vector2 comboTime = m_currentAttackStats.GetComboTime(m_comboLevel);

            // A press advances the combo only inside the level's window [x, y) of normalised
            // animation time. Example: window (0.3, 0.8) and time 0.5 moves to the next level.
            if (normalisedTimeIntoCurrentAnim >= comboTime.x && normalisedTimeIntoCurrentAnim < comboTime.y)
            {
                ComboAttack(m_comboLevel + 1);
            }
        }

        protected override void ActivateChargeAttack()
        {
            base.ActivateChargeAttack();

            if (m_currentElementalType == ElementalType.Electricity)
            {
                // An electricity attack's first element is moved to the dragon's position.
                m_currentAttack[0].transform.position = transform.position;//set position at attack end, zero it's local position
            }
        }
        #endregion Charge Attack
        #region Hit calculations

        public override void ComboAttack(int level)
        {
            // Combo levels above 3 are dropped, so chaining stops at level 3.
            if(level > 3)
            {
                return;
            }
            base.ComboAttack(level);
        }

        public override void OnHit(Transform sender, int damage, DamageInfo damageInfo)
        {
            /* Check for recovery instance - Always get msg 'invulnerable char hit' during this phase, want to check to avoid these msgs*/
            if (m_status.IsAirstrike)
            {
                return; // Don't show blocked hit vfx or take any damage
            }
            if (damageInfo.isHeavyAttack)
            {
                GlobalAccessor.InputManager.StartRumbleWithProfile("PlayerCriticalHit", ExplorationCharacterType.Dragon);
            }
            else
            {
                // A resistance above zero means some damage gets through, so the "PlayerHit"
                // rumble is used. Otherwise "PlayerHitNoDamage" is used. Heavy hits always get the
                // critical rumble.
                float resistDamage = GetTotalResistance(sender, damageInfo);
                if (resistDamage > 0.0f)
                {
                    GlobalAccessor.InputManager.StartRumbleWithProfile("PlayerHit", ExplorationCharacterType.Dragon);
                }
                else
                {
                    GlobalAccessor.InputManager.StartRumbleWithProfile("PlayerHitNoDamage", ExplorationCharacterType.Dragon);
                }
            }
            base.OnHit(sender, damage, damageInfo);
        }

        protected override float GetElementalResistance(DamageInfo damageInfo)
        {
            if (m_currentDefenceStats == null)
            {
                return 1f;
            }

            // Poison uses the poison modifier whatever the current element is.
            if (damageInfo.elementalType == ElementalType.Poison)
            {
                return m_currentDefenceStats.poisonDamageModifier;
            }

            // Fire, ice and electricity are resisted only when they match the dragon's current
            // element. Any other case returns 1.
            if (m_currentElementalType == damageInfo.elementalType)
            {
                switch (damageInfo.elementalType)
                {
                    case ElementalType.Fire:
                        return m_currentDefenceStats.fireDamageModifier;
                    case ElementalType.Ice:
                        return m_currentDefenceStats.iceDamageModifier;
                    case ElementalType.Electricity:
                        return m_currentDefenceStats.electricityDamageModifier;
                }
            }

            return 1f;
        }

        protected override float GetElementalBlockingResistance(DamageInfo damageInfo)
        {
            // An attack of the dragon's own element is blocked completely. Other attacks are
            // reduced by the base blocking resistance.
            return (m_currentElementalType == damageInfo.elementalType) ? 0f : 1f - m_currentDefenceStats.baseBlockingResistDamage;
        }

        #endregion Hit calculations

        protected override void InitialiseDragonVFX(Vector3 offsetAngle, BaseDragonAttack attack, Transform vfxSpawnPoint, Transform target, bool UseOwnerforward)
        {
            // The sphere is centred one radius ahead of the spawn point, so it reaches from the
            // spawn point to twice the radius forward.
            Vector3 autoTargetDetectionPosition = vfxSpawnPoint.position + (vfxSpawnPoint.forward * m_autoTargetDetectionRadius);
            int numberOfColls = 0;
            // Enemies are checked first, then puzzle targets, then destructibles. Only the first
            // group with any hit is used.
            numberOfColls = Physics.OverlapSphereNonAlloc(autoTargetDetectionPosition, m_autoTargetDetectionRadius, m_detectedEnemiesToShoot, m_enemyLayerMask);
            if (numberOfColls == 0)
            {
                numberOfColls= Physics.OverlapSphereNonAlloc(autoTargetDetectionPosition, m_autoTargetDetectionRadius, m_detectedEnemiesToShoot, m_targetPuzzleLayerMask);
            }
            if (numberOfColls == 0)
            {
                numberOfColls = Physics.OverlapSphereNonAlloc(autoTargetDetectionPosition, m_autoTargetDetectionRadius, m_detectedEnemiesToShoot, m_destructibleLayerMask);
            }

            if (numberOfColls > 0)
            {
                // The first collider in the buffer becomes the target, which need not be the
                // nearest. With no hits the target passed in is kept.
                target = m_detectedEnemiesToShoot[0].transform;
            }
            base.InitialiseDragonVFX(offsetAngle, attack, vfxSpawnPoint, target, UseOwnerforward);

        }
        
        #region Trapping

        public override void TrapCharacter()
        {
            base.TrapCharacter();
            if (m_trap != null)
            {
                m_trap.SetActive(true);
            }
            // Health is saved before the knockout so TrapDestroyed can restore it.
            m_trappedHealth = CurrentHealth;
            m_animatorController.SetTrappedState(true);
            m_player.KnockOut();
        }

        public override void TrapDestroyed(bool revive = true)
        {
            base.TrapDestroyed(revive);
            m_animatorController.SetTrappedState(false);

            // With revive, the player is revived and health is restored to the value saved when
            // trapped. Without it, the player stays knocked out.
            if(revive)
            {
                m_player.Revive();
                CurrentHealth = m_trappedHealth;
            }

        }

        #endregion Trapping

        #region Elemental Material
        void SetupPulseEvent()
        {
            // Shader property IDs are looked up once for the SetFloat calls in SetEquipment.
            m_shaderUseFirePropertyID = Shader.PropertyToID("_UseFire");
            m_shaderUseLightningPropertyID = Shader.PropertyToID("_UseLightning");

            // Requires at least one flash renderer with at least two materials. Reading .materials
            // gives the renderer its own material instances.
            m_elementalMaterial = m_flashRenderers[0].materials[1];
        }

        #endregion Elemental Material

        #region Cheats

        public void ForceDisableTrap()
        {
            // Destroys the trap without reviving the player.
            if(m_trap != null)
            {
                m_trap.SetActive(false);
                TrapDestroyed(false);
            }
        }

        #endregion Cheats
    }
}
