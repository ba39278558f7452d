/*
 * Base class for a character's combat: health counted in heart segments, an exhaust counter,
 * attack, block and charge state, and the path that incoming damage takes. An attacker's Hit finds
 * an IDamageable on the struck collider and calls its OnHit. OnHit scales the damage by
 * GetTotalResistance and hands it to TakeDamage, which lowers health and closes CanTakeDamage
 * until BecomeVulnerable reopens it. TakeDamage then applies knockback, flash, VFX, sound,
 * animator calls and the hit-taken events, or calls KnockOut when health reaches zero. KnockOut
 * disables the component until Revive with OnReviveEnd, CheckpointRevive or ResetKnockOut brings
 * it back. Subclasses supply GetDamageInfo, IsHeavyAttack and CharacterType, and may override the
 * resistance and deflection hooks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fabric;

namespace Sellaren.Dragon
{
    using EventManager = Fabric.EventManager;
    /// <summary>
    /// AIMovement is required because Awake caches it and TriggerKnockBack calls it with no null
    /// check, while the animator controller and CharacterStatus are looked up as optional.
    /// </summary>
    [RequireComponent(typeof(AIMovement))]
    public abstract class CombatHandler : MonoBehaviour, IDamageable
    {
        #region Internal variables

        /// <summary>
        /// Tuning data for this character. Only SetStartingHealth and FullHeal check it for null;
        /// every other member that reads it expects it to be assigned.
        /// </summary>
        [SerializeField]
        protected CharacterStats m_stats;
        /// <summary>
        /// Backing store of CurrentHealth, counted in heart segments rather than hearts.
        /// </summary>
        [SerializeField, ReadOnly]
        protected int m_currentHealthInternal;
        /// <summary>
        /// Heart count; MaxHealth multiplies it by segments per heart, so 3 hearts of 4 segments
        /// give 12 health.
        /// </summary>
        protected int m_maxHearts;
        [SerializeField, ReadOnly]
        protected int m_currentExhaustLevel;
        [SerializeField, ReadOnly]
        protected int m_heavyHitThreshold;
        protected bool m_isAttacking;
        protected bool m_isBlocking;
        /// <summary>
        /// Current kind of attack; EndAttacking resets it to Combo.
        /// </summary>
        protected AttackType m_attackType;

        protected CharacterAnimatorController m_animatorController;
        protected CharacterStatus m_status;
        protected AIMovement m_aiMovement;
        /// <summary>
        /// Set by StartedNewComboMove and cleared to 0 by EndAttacking.
        /// </summary>
        protected int m_comboLevel;
        /// <summary>
        /// Moves None to Charging through BeginChargeAttack and to Charged through
        /// SetChargeAttackState. It returns to None in EndAttacking and StartedNewComboMove.
        /// </summary>
        protected ChargeState m_chargeAttackState;

        /// <summary>
        /// A counter rather than a flag, so nested requests to hide the hit animation stack;
        /// ShowHitAnimation is true only at zero, and OnEnable resets it.
        /// </summary>
        private int m_dontShowHitAnimationCounter;
        [SerializeField]
        private bool m_isInvincible;

        #endregion

        #region Events

        // Combat
        public System.Action OnHitGiven;
        /// <summary>
        /// The three hit-taken events receive the attack's owner. TriggerHitTakenEvents picks one
        /// of them from the damage type and the heavy-hit flag.
        /// </summary>
        public System.Action<Transform> OnLightHitTaken;
        public System.Action<Transform> OnHeavyHitTaken;
        public System.Action<Transform> OnPuzzleHitTaken;
        /// <summary>
        /// Called with (new health, previous health) by the CurrentHealth setter, and only when the
        /// value actually changes.
        /// </summary>
        public System.Action<int, int> OnHealthChanged;
        /// <summary>
        /// Receives the new heart count, not a segment total.
        /// </summary>
        public System.Action<int> OnMaxHealthChanged;
        /// <summary>
        /// OnDeath is raised by KnockOut; OnRevive is raised by both Revive and ResetKnockOut.
        /// </summary>
        public System.Action OnDeath;
        public System.Action OnRevive;
        /// <summary>
        /// These two events are shared by the displayHealthBar setter and SetVisableFlag.
        /// </summary>
        public System.Action OnVisible;
        public System.Action OnInvisible;
        /// <summary>
        /// Raised by SetInviniciblityFlag on every call, whether or not the flag changed.
        /// </summary>
        public System.Action OnInvincible;
        public System.Action OnNotInvincible;

        // Enemy Health Bar
        public enum HealthBarType { HUMAN, DRAGON, TURRET }

        #endregion

        #region Public variables

        /// <summary>
        /// Optional visibility source; when assigned, Awake subscribes EnterScreen and ExitScreen
        /// to it, so health bar registration follows whether the character is on screen.
        /// </summary>
        [SerializeField]
        protected CheckVisible isObjectVisable;
        [SerializeField]
        private HealthBarType m_healthBarType = HealthBarType.HUMAN;

        #endregion

        #region Public Properties


        /// <summary>
        /// Each subclass reports which kind of character it is.
        /// </summary>
        public abstract ExplorationCharacterType CharacterType { get; }

        #endregion


        public enum AttackType
        {
            /// <summary>
            /// Into is pinned at -1 so that Combo is 0 and is the default value of an AttackType
            /// field.
            /// </summary>
            Into = -1
            , Combo
            , Charged
            , Sprint
            , Rush
            , Punch
        }

        public enum ChargeState
        {
            None
            , Charging
            , Charged
        }

        /// <summary>
        /// Non-heavy Puzzle damage skips blocking and armour in GetTotalResistance and raises
        /// OnPuzzleHitTaken instead of the combat hit events.
        /// </summary>
        public enum DamageType
        {
            Combat,
            Puzzle
        }

        #region Properties

        // Enemy Health Bar
        [SerializeField]
        protected float m_healthBarHeight = 3.0f;
        /// <summary>
        /// Read-only view of the serialized bar height.
        /// </summary>
        public float healthBarHeight { get { return m_healthBarHeight; } }
        [SerializeField]
        bool m_displayHealthBarInternal = true;
        /// <summary>
        /// The event is raised only on a real change, and before the new value is stored, so a
        /// handler that reads displayHealthBar still sees the old value.
        /// </summary>
        public bool displayHealthBar
        {
            get { return m_displayHealthBarInternal; }
            set
            {
                if (value != m_displayHealthBarInternal)
                {
                    if (value)
                    {
                        if (OnVisible != null)
                            OnVisible();
                    }
                    else
                    {
                        if (OnInvisible != null)
                            OnInvisible();
                    }
                    m_displayHealthBarInternal = value;
                }
            }
        }
        /// <summary>
        /// Virtual and float so a subclass can report a bar scale other than raw segments; by
        /// default it is MaxHealth.
        /// </summary>
        public virtual float HealthBarMax { get { return MaxHealth; } }
        #endregion


        public bool IsAttacking { get { return m_isAttacking; } }

        public bool IsBlocking { get { return m_isBlocking; } }

        public AttackType TypeOfAttack { get { return m_attackType; } }


        /// <summary>
        /// Float view of current health for the health bar, paired with HealthBarMax.
        /// </summary>
        public virtual float CurrentHealthbar { get { return m_currentHealthInternal; } }
        /// <summary>
        /// The setter is protected and does no clamping. A hit larger than the remaining health
        /// leaves a negative value, which TakeDamage and TakeEffectDamage treat as dead through
        /// their &lt;= 0 checks.
        /// </summary>
        public virtual int CurrentHealth
        {
            get { return m_currentHealthInternal; }
            protected set
            {
                if (m_currentHealthInternal == value)
                    return;
                int prevValue = m_currentHealthInternal;
                m_currentHealthInternal = value;
                if (OnHealthChanged != null)
                    OnHealthChanged(m_currentHealthInternal, prevValue);
            }
        }

        /// <summary>
        /// Changing the heart count leaves current health as it is; a caller that wants the new
        /// maximum filled has to call FullHeal or Heal.
        /// </summary>
        public int MaxHearts
        {
            get { return m_maxHearts; }
            set
            {
                if (m_maxHearts == value)
                    return;
                m_maxHearts = value;
                if (OnMaxHealthChanged != null)
                    OnMaxHealthChanged(value);
            }
        }
        /// <summary>
        /// Derived on every read; with 3 hearts of 4 segments it returns 12, and it reads m_stats
        /// with no null check.
        /// </summary>
        public int MaxHealth { get { return m_maxHearts * m_stats.numberOfSegmentsPerHeart; } }
        public Vector2 InvincibilityRollingTime { get { return m_stats.invincibleWhileRollingTime; } }


        public bool CanDodge
        {
            get { return m_canDodge; }
            set { m_canDodge = value; }
        }
        /// <summary>
        /// True only while no SetShowHitAnimationFlag(false) call is still outstanding.
        /// </summary>
        public bool ShowHitAnimation { get { return m_dontShowHitAnimationCounter == 0; } }

        /// <summary>
        /// Cleared by TakeDamage on each accepted hit and set again by BecomeVulnerable,
        /// Initialise, ResetKnockOut and Revive.
        /// </summary>
        public bool CanTakeDamage
        {
            get { return m_canTakeDamage; }
            set { m_canTakeDamage = value; }
        }

        public CharacterAnimatorController CharacterAnimatorController { get { return m_animatorController; } }

        public List<Renderer> FlashRenderers { get { return m_flashRenderers; } }

        /// <summary>
        /// Virtual so subclasses can add their own invincibility conditions to the serialized flag.
        /// </summary>
        protected virtual bool IsInvincible { get { return m_isInvincible; } }

        #region Private variables

        private bool m_canTakeDamage = true;

        /// <summary>
        /// When false, TakeDamage ignores every hit; SetVisableFlag is the only shown writer.
        /// </summary>
        bool m_isVisible = true;

        [SerializeField]
        protected List<Renderer> m_flashRenderers = new List<Renderer>();

        private bool m_canDodge = true;

        /// <summary>
        /// Cached ID of the "_Hit" material float used for the damage flash: TakeDMG raises it and
        /// OnEnable zeroes it.
        /// </summary>
        private int m_shaderHitPropertyID = Shader.PropertyToID("_Hit");

        #endregion

        #region Public functions

        public int GetHealth()
        {
            return CurrentHealth;
        }

        public enum VFXSpawnPoints
        {
            defaultPosition,
            Spawn,
            Hit,
            Block,
            Death,
            Head,
            Spine,
            Charged,
            Left,
            Right,
            Heavy
        }

        /// <summary>
        /// Returns the configured anchor, which may be null if none was assigned; defaultPosition
        /// and any value not listed map to this character's own transform.
        /// </summary>
        public Transform GetVFXSpawnPoint(VFXSpawnPoints point)
        {
            switch (point)
            {
                case VFXSpawnPoints.Spawn:   return m_spawnVFXSpawnPosition;
                case VFXSpawnPoints.Hit:     return m_hitVFXSpawnPosition;
                case VFXSpawnPoints.Block:   return m_blockVFXSpawnPosition;
                case VFXSpawnPoints.Death:   return m_deathVFXSpawnPosition;
                case VFXSpawnPoints.Head:    return m_headVFXSpawnPosition;
                case VFXSpawnPoints.Spine:   return m_spineVFXSpawnPosition;
                case VFXSpawnPoints.Charged: return m_chargedVFXSpawnPoint;
                case VFXSpawnPoints.Left:    return m_leftVFXSpawnPoint;
                case VFXSpawnPoints.Right:   return m_rightVFXSpawnPoint;
                case VFXSpawnPoints.Heavy:   return m_heavyVFXSpawnPoint;
                default:                     return transform;
            }
        }

        /// <summary>
        /// Returns false when the stats say projectiles are always avoided or when IsInvincible is
        /// true, and true otherwise.
        /// </summary>
        public virtual bool ConsumeSender(DamageInfo damageInfo)
        {
            return !(m_stats.alwaysAvoidProjectiles || IsInvincible);
        }

        #endregion

        #region Unity methods

        /// <summary>
        /// Caches sibling components, turns the configured sound event names into Fabric IDs once,
        /// sets starting health, resolves the player layer and hooks up visibility callbacks.
        /// </summary>
        protected virtual void Awake()
        {
            m_animatorController = GetComponent<CharacterAnimatorController>();
            m_aiMovement = GetComponent<AIMovement>();
            m_status = GetComponent<CharacterStatus>();

            // A name is resolved only when one is set; otherwise its ID field keeps its default.
            if (!string.IsNullOrEmpty(m_sndOnHitEvent))
                m_sndOnHitEventID = EventManager.GetIDFromEventName(m_sndOnHitEvent);
            if (!string.IsNullOrEmpty(m_sndHealthDec))
                m_sndHealthDecID = EventManager.GetIDFromEventName(m_sndHealthDec);

            Initialise();

            // NameToLayer returns -1 when no layer has that name, in which case no attacker
            // matches and IsDamageOwnerPlayer is false for every hit.
            m_playerLayer = LayerMask.NameToLayer("Player");
            if (isObjectVisable != null)
            {
                isObjectVisable.OnVisible += EnterScreen;
                isObjectVisable.OnInvisible += ExitScreen;
            }
        }

        /// <summary>
        /// Resets health, exhaust, damage acceptance and the knocked-out flag. Virtual, so
        /// subclasses can extend the reset.
        /// </summary>
        protected virtual void Initialise()
        {
            SetStartingHealth();
            m_currentExhaustLevel = 0;

            CanTakeDamage = true;
            if (m_status != null)
            {
                m_status.IsKnockedOut = false;
            }
        }

        /// <summary>
        /// With stats, 3 starting hearts of 4 segments give 12 health, and a 0.25 heavy fraction
        /// rounds to a threshold of 3. Without stats, health is 10 and the threshold is 100, so no
        /// hit under 100 counts as heavy.
        /// </summary>
        protected virtual void SetStartingHealth()
        {
            if (m_stats != null)
            {
                m_maxHearts = m_stats.startingHearts;
                CurrentHealth = m_maxHearts * m_stats.numberOfSegmentsPerHeart;
                m_heavyHitThreshold = Mathf.RoundToInt(CurrentHealth * m_stats.heavyHitThreshold);
            }
            else
            {
                CurrentHealth = 10;
                m_heavyHitThreshold = 100;
            }
        }

        /// <summary>
        /// Replaces the whole flash list with one renderer; passing null leaves the list empty, so
        /// TakeDMG then flashes nothing.
        /// </summary>
        public void SetFlashRenderer(Renderer flashRenderer)
        {
            m_flashRenderers.Clear();

            if (flashRenderer == null)
            {
                return;
            }

            m_flashRenderers.Add(flashRenderer);
        }

        [Header("Revive")]
        [SerializeField]
        protected float m_reviveTimer = 10.0f;
        /// <summary>
        /// KnockOut resets this elapsed revive time to zero.
        /// </summary>
        protected float m_currentReviveTime = 0;

        /// <summary>
        /// Runs on every enable, including the re-enable done by ResetKnockOut and OnReviveEnd.
        /// That rebinds the animator behaviours, clears the hit-animation counter and any flash
        /// left set, and plays the spawn VFX again.
        /// </summary>
        protected virtual void OnEnable()
        {
            SetupAnimator();

            m_dontShowHitAnimationCounter = 0;
            int rendererCount = m_flashRenderers.Count;
            for (int rendererCounter = 0; rendererCounter < rendererCount; ++rendererCounter)
            {
                // Renderer.materials yields this renderer's own material instances, so the flash
                // value changes only this character's materials.
                int mat_count = m_flashRenderers[rendererCounter].materials.Length;
                for (int matIndex = 0; matIndex < mat_count; ++matIndex)
                {
                    m_flashRenderers[rendererCounter].materials[matIndex].SetFloat(m_shaderHitPropertyID, 0.0f);
                }
            }

            // m_spawnVFXSpawnPosition may be null, in which case ShowVFX places the effect at the
            // character's own position.
            if (m_stats.spawnVFXPrefab != null)
            {
                ShowVFX(m_stats.spawnVFXPrefab, m_spawnVFXSpawnPosition);
            }    
        }

        /// <summary>
        /// Gives every CombatStateBehaviour on the animator a reference to this handler. Without
        /// it, those state behaviours would have no handler set from this class.
        /// </summary>
        public void SetupAnimator()
        {
            if (m_animatorController != null)
            {
                CombatStateBehaviour[] behavours = m_animatorController.Animator.GetBehaviours<CombatStateBehaviour>();
                int countI = behavours.Length;
                for (int index = 0; index < countI; ++index)
                {
                    behavours[index].SetCombatHandler(this);
                }
            }
        }

        /// <summary>
        /// Empty hook that subclasses override to react to equipment changes.
        /// </summary>
        public virtual void SetEquipment(EquipmentType type, IEquippable equipment, bool isStartingEquipment)
        {
        }
        #endregion

        #region Healing

        /// <summary>
        /// Ignored while trapped, and capped at MaxHealth: 10 of 12 health plus 5 gives 12. A
        /// negative amount lowers health with no death check. It needs a CharacterStatus because
        /// m_status is read without a null check.
        /// </summary>
        public void Heal(int healAmount)
        {
            if (m_status.IsTrapped)
                return;

            CurrentHealth = Mathf.Min(CurrentHealth + healAmount, MaxHealth);
        }

        /// <summary>
        /// Does nothing without stats, and unlike Heal it also restores a trapped character.
        /// </summary>
        public void FullHeal()
        {
            if (m_stats != null)
                CurrentHealth = m_maxHearts * m_stats.numberOfSegmentsPerHeart;
        }

        #endregion

        #region Exhaust


        /// <summary>
        /// Anchors for spawned effects; any of them may be left empty, and ShowVFX then uses the
        /// character's own position.
        /// </summary>
        [SerializeField, HeaderAttribute("VFX")]
        protected Transform m_spawnVFXSpawnPosition;
        [SerializeField]
        protected Transform m_hitVFXSpawnPosition;
        [SerializeField]
        protected Transform m_blockVFXSpawnPosition;
        [SerializeField]
        protected Transform m_deathVFXSpawnPosition;
        [SerializeField]
        protected Transform m_headVFXSpawnPosition;
        [SerializeField]
        protected Transform m_spineVFXSpawnPosition;
        [SerializeField]
        protected Transform m_chargedVFXSpawnPoint;
        [SerializeField]
        protected Transform m_leftVFXSpawnPoint;
        [SerializeField]
        protected Transform m_rightVFXSpawnPoint;

        [SerializeField]
        protected Transform m_heavyVFXSpawnPoint;
        /// <summary>
        /// When false, CheckForHeavyAttack shows nothing even for heavy attacks.
        /// </summary>
        [Space]
        [SerializeField]
        private bool m_showHeavyAttackVFX = true;

        #endregion

        #region Sounds
        /// <summary>
        /// Fabric event names; Awake resolves them to the integer IDs that PlayHitAudio and
        /// PlayDeathAudio post.
        /// </summary>
        [SerializeField, HeaderAttribute("Sound")]
        private string m_sndOnHitEvent;
        private int m_sndOnHitEventID;

        [SerializeField]
        private string m_sndHealthDec;
        private int m_sndHealthDecID;

        #endregion

        #region Public functions

        /// <summary>
        /// The exhaust methods change the counter with no bounds, so it can go negative or past the
        /// limit. With a limit of 3, three IncreaseExhaustLevel calls make IsExhausted true.
        /// </summary>
        public void ResetExhaustLevel()
        {
            m_currentExhaustLevel = 0;
        }

        public bool IsExhausted()
        {
            // has the player exceede the exhaust limit
            return m_currentExhaustLevel >= m_stats.exhaustLimit;
        }

        public int CurrentExhaustLevel()
        {
            return m_currentExhaustLevel;
        }

        public void IncreaseExhaustLevel(int amount = 1)
        {
            m_currentExhaustLevel += amount;
        }

        public void DecreaseExhaustLevel(int amount = 1)
        {
            m_currentExhaustLevel -= amount;
        }

        public int MaxExhaustLevel()
        {
            return m_stats.exhaustLimit;
        }

        public void SetAttackType(AttackType attackType)
        {
            m_attackType = attackType;
        }

        /// <summary>
        /// Default allows blocking; subclasses override to restrict it.
        /// </summary>
        public virtual bool CanBlock()
        {
            return true;
        }

        /// <summary>
        /// Expects the direction from this character toward the attacker. Vector3.Angle is between
        /// 0 and 180 degrees, so with a blocking angle of 60 an attacker 45 degrees off forward is
        /// blocked and one behind is not. The height difference is not removed here.
        /// </summary>
        protected bool IsSuccessfulBlock(Vector3 direction)
        {
            return Vector3.Angle(direction, transform.forward) <= m_stats.blockingAngle;
        }

        public virtual void TrapCharacter()
        {
            m_status.IsTrapped = true;
        }

        /// <summary>
        /// The base version only clears the trapped flag and does not use the revive argument.
        /// </summary>
        public virtual void TrapDestroyed(bool revive = true)
        {
            m_status.IsTrapped = false;
        }

        /// <summary>
        /// With no CharacterStatus the character reports itself as knocked out.
        /// </summary>
        public bool IsKnockedOut()
        {
            if (m_status != null)
            {
                return m_status.IsKnockedOut;
            }

            return true;
        }

        /// <summary>
        /// Health goes to zero first so OnHealthChanged fires before the KO animation, the status
        /// flag and OnDeath. Disabling the component last stops its per-frame callbacks until
        /// something re-enables it.
        /// </summary>
        public virtual void KnockOut()
        {
            CurrentHealth = 0;
            m_currentReviveTime = 0.0f;

            if (m_animatorController != null)
            {
                m_animatorController.TriggerKOAnimation();
            }

            if (m_status != null)
            {
                m_status.IsKnockedOut = true;
            }

            if (OnDeath != null)
                OnDeath();

            // Stop the Controller. Do not awaken unless specifically asked to with ResetKnockOut.
            this.enabled = false;
        }

        /// <summary>
        /// Spawns the stats death effect at the death anchor, or at the character's own position
        /// when no anchor is set.
        /// </summary>
        public void Death()
        {
            ShowVFX(m_stats.deathVFXPrefab, m_deathVFXSpawnPosition);
        }

        //For the Health Bars ======================================
        protected virtual void EnterScreen()
        {
            // Registers with the enemy health bar manager using this character's bar type when it
            // comes on screen, and logs an error if the manager is missing.
            if (DragonGlobalAccessor.DragonGameUIManager != null && DragonGlobalAccessor.DragonGameUIManager.EnemyHealthBarManager != null)
                DragonGlobalAccessor.DragonGameUIManager.EnemyHealthBarManager.Register(this, m_healthBarType);
            else
                Debug.LogError("Failed to get the EnemyHealthBarManager");
        }

        /// <summary>
        /// Unregisters on destruction so the manager does not keep a handler for a destroyed
        /// object.
        /// </summary>
        void OnDestroy()
        {
            if (DragonGlobalAccessor.DragonGameUIManager != null && DragonGlobalAccessor.DragonGameUIManager.EnemyHealthBarManager != null)
                DragonGlobalAccessor.DragonGameUIManager.EnemyHealthBarManager.Unregister(this);
        }

        /// <summary>
        /// Unregisters when the character leaves the screen; unlike EnterScreen it logs nothing
        /// when the manager is missing.
        /// </summary>
        void ExitScreen()
        {
            if (DragonGlobalAccessor.DragonGameUIManager != null && DragonGlobalAccessor.DragonGameUIManager.EnemyHealthBarManager != null)
                DragonGlobalAccessor.DragonGameUIManager.EnemyHealthBarManager.Unregister(this);
        }

        //==================================================================

        public virtual void ResetKnockOut()
        {
            // Unlike Revive, this runs whether or not the character is knocked out, plays no
            // animation, leaves health unchanged and re-enables the component itself.
            if (m_status != null)
            {
                m_status.IsKnockedOut = false;
            }

            if (OnRevive != null)
                OnRevive();

            CanTakeDamage = true;

            // Awaken the controller again.
            this.enabled = true;
        }

        /// <summary>
        /// Raises OnInvincible or OnNotInvincible on every call, with no check for a change.
        /// </summary>
        public void SetInviniciblityFlag(bool isInvinicible)
        {
            m_isInvincible = isInvinicible;

            if (isInvinicible && OnInvincible != null)
                OnInvincible();
            else if (!isInvinicible && OnNotInvincible != null)
                OnNotInvincible();
        }

        /// <summary>
        /// Setting false makes TakeDamage ignore all hits; the matching event fires on every call,
        /// unlike the change-only displayHealthBar setter that raises the same events.
        /// </summary>
        public void SetVisableFlag(bool isVisable)
        {
            m_isVisible = isVisable;

            if (isVisable)
            {
                if (OnVisible != null)
                    OnVisible();
            }
            else
            {
                if (OnInvisible != null)
                    OnInvisible();
            }
        }

        /// <summary>
        /// The trap is cleared first because Heal ignores trapped characters. Revive then plays the
        /// checkpoint animation, Heal(MaxHealth) fills health because it is capped at the maximum,
        /// and OnReviveEnd re-enables the component. Healing and re-enabling still happen even if
        /// Revive returned early.
        /// </summary>
        public void CheckpointRevive()
        {
            if (this is PlayerDragonCombatHandler)
            {
                (this as PlayerDragonCombatHandler).ForceDisableTrap();
            }
            if (m_status != null)
            {
                m_status.IsTrapped = false;
            }

            Revive(true, true);
            Heal(MaxHealth);

            OnReviveEnd();
        }

        public void Revive(bool canTakeDamage = true, bool fromCheckpoint = false)
        {
            // Returns early only when a status exists and says the character is not knocked out;
            // with no status it carries on.
            if (m_status != null && !m_status.IsKnockedOut)
            {
                return;
            }

            // Revive restores neither health nor the enabled state, so callers pair it with Heal
            // and OnReviveEnd, as CheckpointRevive does.
            if (m_animatorController != null)
            {
                if (fromCheckpoint)
                {
                    m_animatorController.TriggerCheckpointRevive();
                }
                else
                {
                    m_animatorController.TriggerReviveAnimation();
                }
            }

            //revive animation sets IsKnockedOut
            if (m_status != null)
            {
                m_status.IsKnockedOut = false;
            }

            if (OnRevive != null)
                OnRevive();

            // Passing false keeps the character immune after reviving until CanTakeDamage is set
            // again.
            CanTakeDamage = canTakeDamage;
        }

        public void SetCanTakeDamage(bool takeDamage)
        {
            CanTakeDamage = takeDamage;
        }

        public void OnReviveEnd()
        {
            // Awaken the controller again.
            this.enabled = true;
        }

        /// <summary>
        /// Registers each effect with CharacterStatus; RemoveBonusEffects unregisters the same way,
        /// and both do nothing when there is no status component.
        /// </summary>
        protected void ApplyBonusEffects(ItemBonusEffect[] bonusEffects)
        {
            if (m_status == null)
                return;

            int count = bonusEffects.Length;
            for (int i = 0; i < count; ++i)
            {
                m_status.RegisterBonusEffect(bonusEffects[i]);
            }
        }

        protected void RemoveBonusEffects(ItemBonusEffect[] bonusEffects)
        {
            if (m_status == null)
                return;

            int count = bonusEffects.Length;
            for (int i = 0; i < count; ++i)
            {
                m_status.UnregisterBonusEffect(bonusEffects[i]);
            }
        }

        /// <summary>
        /// Called by BeginAttacking when an attack starts. The pooled effect is parented to the
        /// heavy anchor, or to the root when there is no anchor, with a zeroed local pose so it
        /// follows the character.
        /// </summary>
        public void CheckForHeavyAttack()
        {
            if (m_showHeavyAttackVFX && IsHeavyAttack())
            {
                VFXObject gameObject = VFXPool.Instance.GetHeavyAttackVFX();

                if (gameObject != null)
                {
                    if (m_heavyVFXSpawnPoint != null)
                    {
                        gameObject.transform.SetParent(m_heavyVFXSpawnPoint);
                    }
                    else
                    {
                        gameObject.transform.SetParent(transform);
                    }

                    gameObject.transform.localPosition = Vector3.zero;
                    gameObject.transform.localRotation = Quaternion.identity;
                    gameObject.Play();
                }
            }
        }

        /// <summary>
        /// Each subclass decides whether its current attack is heavy.
        /// </summary>
        protected abstract bool IsHeavyAttack();

        public virtual void ComboAttack(int comboLevel)
        {
            if (m_animatorController != null)
                m_animatorController.ComboAttack(comboLevel);
        }

        protected void StartChargeAttack(bool setAttackTrigger = true)
        {
            if (m_animatorController != null)
                m_animatorController.BeginChargeAttack(setAttackTrigger);
        }

        /// <summary>
        /// Acts only from None, so repeated calls while charging or charged do not restart the
        /// charge.
        /// </summary>
        public void BeginChargeAttack()
        {
            if (m_chargeAttackState == ChargeState.None)
                SetupChargeAttack();
        }

        protected virtual void SetupChargeAttack()
        {
            m_chargeAttackState = ChargeState.Charging;
        }

        /// <summary>
        /// The charged VFX plays only on the transition into Charged, never on a repeated set.
        /// </summary>
        public void SetChargeAttackState(ChargeState newState)
        {
            if (newState != m_chargeAttackState)
            {
                if (newState == ChargeState.Charged)
                {
                    ShowChargeAttackChargedVFX();
                }

                m_chargeAttackState = newState;
            }
        }

        protected virtual void ShowChargeAttackChargedVFX()
        {
        }

        protected virtual void PlayChargeAttackCancelAudio()
        {
        }

        /// <summary>
        /// A fully charged attack is executed; anything less is cancelled. The state itself is not
        /// reset here, because EndAttacking does that.
        /// </summary>
        protected virtual void ExecuteChargeAttack()
        {
            if (m_animatorController != null)
            {
                if (m_chargeAttackState == ChargeState.Charged)
                {
                    m_animatorController.ExecuteChargeAttack();
                }
                else
                {
                    m_animatorController.CancelChargeAttack(true);
                }
            }
        }

        /// <summary>
        /// Runs on the attacker. The hit-given animation and event fire for any struck collider.
        /// The damage starts at 0 and the subclass's GetDamageInfo fills in the amount and details.
        /// hit stays false when the collider has no IDamageable, and rumble comes from the target.
        /// </summary>
        public HitData Hit(Collider hitCollider)
        {
            HitData hitData = new HitData();
            int damage = 0;
            TriggerHitGivenEvents(damage, hitCollider);

            IDamageable damageable = hitCollider.GetComponent<IDamageable>();
            if (damageable != null)
            {
                DamageInfo damageInfo = new DamageInfo();
                GetDamageInfo(ref damage, ref damageInfo);

                hitData.hit = true;
                hitData.rumble = damageable.CanRumble();
                damageable.OnHit(transform, damage, damageInfo);
            }

            return hitData;
        }

        /// <summary>
        /// Each subclass fills in the damage amount and the DamageInfo for its current attack.
        /// </summary>
        protected abstract void GetDamageInfo(ref int damage, ref DamageInfo damageInfo);

        /// <summary>
        /// The heavy-attack VFX check runs only on the change from not attacking to attacking,
        /// while OnStartAttack is sent to the animator on every call.
        /// </summary>
        public void BeginAttacking()
        {
            if (m_isAttacking == false)
            {
                m_isAttacking = true;

                CheckForHeavyAttack();
            }

            if (m_animatorController != null)
                m_animatorController.OnStartAttack();
        }

        /// <summary>
        /// Resets attack, combo, dodge and charge state. The cancel audio plays only if a charge
        /// was under way or complete, so the check must come before the state is set back to None.
        /// </summary>
        public virtual void EndAttacking()
        {
            m_isAttacking = false;
            m_comboLevel = 0;
            m_canDodge = true;

            if (m_chargeAttackState != ChargeState.None)
                PlayChargeAttackCancelAudio();

            m_chargeAttackState = ChargeState.None;
            SetAttackType(AttackType.Combo);

            if (m_animatorController != null)
                m_animatorController.EndAttack();
        }

        public void BeginBlocking()
        {
            m_isBlocking = true;
        }

        public void EndBlocking()
        {
            m_isBlocking = false;
        }

        /// <summary>
        /// Starting a new combo step drops any charge without playing the cancel audio.
        /// </summary>
        public virtual void StartedNewComboMove(int comboLevel)
        {
            m_comboLevel = comboLevel;

            SetChargeAttackState(ChargeState.None);
        }

        /// <summary>
        /// Calls must be balanced: two false calls need two true calls before the hit animation
        /// shows again. An extra true call makes the counter negative, which also hides it because
        /// only zero shows.
        /// </summary>
        public void SetShowHitAnimationFlag(bool flag)
        {
            if (!flag)
            {
                ++m_dontShowHitAnimationCounter;
            }
            else
            {
                --m_dontShowHitAnimationCounter;
            }
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Both reset helpers call the animator controller without a null check.
        /// </summary>
        public void ResetHitGiven()
        {
            m_animatorController.ResetTriggerHitGivenAnimation();
        }

        public void ResetHit()
        {
            m_animatorController.ResetTriggerHitAnimation();
        }

        /// <summary>
        /// Returns a damage multiplier where 0 means immune and 1 means full damage. Player
        /// immunities are checked first; heavy hits use armour alone, and non-heavy Puzzle damage
        /// uses 1. Other hits multiply blocking by armour, so 0.5 blocking and 0.8 armour give 0.4.
        /// </summary>
        protected float GetTotalResistance(Transform sender, DamageInfo damageInfo)
        {
            if (IsDamageOwnerPlayer(damageInfo))
            {
                ExplorationCharacterType player = GetPlayerType(damageInfo);

                if ((player == ExplorationCharacterType.Scribbler && m_stats.immuneToScribblerAttacks) ||
                    (player == ExplorationCharacterType.Dragon && m_stats.immuneToPatchAttacks))
                {
                    return 0.0f;
                }
            }

            return damageInfo.isHeavyAttack ? GetArmourResistance(damageInfo) :  (damageInfo.damageType != DamageType.Puzzle ? GetBlockingResistance(sender, damageInfo) * GetArmourResistance(damageInfo) : 1.0f);
        }

        /// <summary>
        /// For a Scribbler player's elemental attack the elemental and physical values are
        /// averaged, so 0.5 and 1.0 give 0.75. Every other attack uses elemental resistance when it
        /// has an elemental type and physical resistance otherwise.
        /// </summary>
        protected float GetArmourResistance(DamageInfo damageInfo)
        {
            if (IsDamageOwnerPlayer(damageInfo))
            {
                ExplorationCharacterType player = GetPlayerType(damageInfo);
                if (player == ExplorationCharacterType.Scribbler)
                {
                    float physicalResistance;
                    if (damageInfo.HasElementalType)
                    {
                        float elementalResistance = GetElementalResistance(damageInfo);
                        float physicalResistance_elemental = GetPhysicalResistance(damageInfo);
                        physicalResistance = (elementalResistance + physicalResistance_elemental) * 0.5f;
                    }
                    else
                    {
                        physicalResistance = GetPhysicalResistance(damageInfo);
                    }
                    return physicalResistance;
                }
            }

            return damageInfo.HasElementalType ? GetElementalResistance(damageInfo) : GetPhysicalResistance(damageInfo);
        }

        /// <summary>
        /// The three resistance hooks default to 1, meaning no reduction, until a subclass
        /// overrides them.
        /// </summary>
        protected virtual float GetPhysicalResistance(DamageInfo damageInfo)
        {
            return 1.0f;
        }

        protected virtual float GetElementalResistance(DamageInfo damageInfo)
        {
            return 1.0f;
        }

        protected virtual float GetBlockingResistance(Transform sender, DamageInfo damageInfo)
        {
            return 1.0f;
        }

        /// <summary>
        /// Damage is the raw amount times resistance times the status DamageResistance modifier,
        /// rounded: 10 × 0.4 × 1 gives 4. Mathf.RoundToInt sends a .5 to the even integer, so 5 ×
        /// 0.5 gives 2. It needs a CharacterStatus.
        /// </summary>
        public virtual void OnHit(Transform sender, int damage, DamageInfo damageInfo)
        {
            float resistance = GetTotalResistance(sender, damageInfo);
            int damageTaken = Mathf.RoundToInt(damage * resistance * m_status.GetModifier(ItemBonusStat.DamageResistance));
            if (damageInfo.HasElementalType)
            {
                Debug.LogFormat(this, name + " took {0} elemental {1} resisted damage ({2} total damage)", damageTaken, damageInfo.elementalType, damage);
            }
            else
            {
                Debug.LogFormat(this, name + " took {0} physical resisted damage ({1} total damage). Current Health: {2} is heavy: {3} KnockbackForce: {4}", damageTaken, damage, CurrentHealth, damageInfo.isHeavyAttack, damageInfo.knockbackForce);
            }

            TakeDamage(sender, damageTaken, damageInfo);

            // The status roll happens only if the character survived, is not immune to status
            // effects and did not fully resist, with the chance scaled by resistance: 0.5 × 0.4
            // gives 0.2.
            if (!m_stats.immuneToStatusEffects && CurrentHealth > 0 && resistance > 0.0f)
            {
                float statusEffectChance = damageInfo.chanceForStatusEffect * resistance;
                CheckForStatusEffect(statusEffectChance, damageInfo);
            }
        }

        /// <summary>
        /// Target side of rumble: Hit copies this into HitData.
        /// </summary>
        public bool CanRumble()
        {
            return !IsInvincible;
        }

        /// <summary>
        /// Empty hook run on the attacker's handler when its hit is deflected.
        /// </summary>
        protected virtual void HitWasDeflected()
        {
        }

        /// <summary>
        /// Default lets a successful block deflect non-heavy attacks.
        /// </summary>
        protected virtual bool CanDeflectAttack()
        {
            return true;
        }

        /// <summary>
        /// Counts as a player hit only when the owner is on the Player layer and its Player
        /// component is player controlled.
        /// </summary>
        protected bool IsDamageOwnerPlayer(DamageInfo damageInfo)
        {
            if (damageInfo.ownerOfAttack != null && damageInfo.ownerOfAttack.gameObject.layer == m_playerLayer)
            {
                Player player = damageInfo.ownerOfAttack.GetComponent<Player>();
                return player != null && player.IsPlayerControlled;
            }

            return false;
        }

        /// <summary>
        /// Critter stands for "not a player" here. This check does not test IsPlayerControlled, so
        /// any Player-layer owner reports its character type.
        /// </summary>
        protected ExplorationCharacterType GetPlayerType(DamageInfo damageInfo)
        {
            if (damageInfo.ownerOfAttack != null && damageInfo.ownerOfAttack.gameObject.layer == m_playerLayer)
            {
                Player player = damageInfo.ownerOfAttack.GetComponent<Player>();
                return player.CharacterType;
            }

            return ExplorationCharacterType.Critter;
        }

        /// <summary>
        /// Player layer index resolved in Awake.
        /// </summary>
        int m_playerLayer;

        /// <summary>
        /// The hit is rejected when invincible by the serialized flag, inside the post-hit window,
        /// already at zero health, or invisible. An accepted hit lowers health before any reaction,
        /// so every later step sees the new value.
        /// </summary>
        protected virtual void TakeDamage(Transform sender, int damage, DamageInfo damageInfo)
        {
            if (m_isInvincible || CanTakeDamage == false || CurrentHealth <= 0 || !m_isVisible)
            {
                return;
            }

            CurrentHealth -= damage;

            // Update can take damage flag here so that animations
            // are correctly played even if the action kills this character.
            CanTakeDamage = false;
            
            // HandlePlayerHit runs before the animator call because it supplies the attacker type
            // that SetHitByCharacter needs.
            ExplorationCharacterType playerType = HandlePlayerHit(sender, damage, damageInfo);
            m_animatorController.SetHitByCharacter(playerType);

            // Compared on damage after resistance: with a threshold of 3, a 3-point hit is heavy
            // and a 2-point hit is light.
            bool isHeavyHit = damage >= m_heavyHitThreshold;
            // Knockback applies to any non-zero hit, including the one that kills.
            if (damage != 0)
            {
                TriggerKnockBack(sender, damageInfo);
            }

            if (CurrentHealth <= 0)
            {
                ShowVFX(damageInfo.vfxDeathHit, m_deathVFXSpawnPosition);
                NoHealthRemaining();
            }
            else
            {
                if (damage > 0)
                {
                    PlayHitAudio();
                }

                // A block needs a sender to measure the direction; without one, or outside the
                // block angle, the hit is handled as standard.
                if (m_isBlocking && sender != null)
                {
                    Vector3 dir = sender.position - transform.position;
                    if (IsSuccessfulBlock(dir))
                    {
                        HandleBlockedHit(sender, damage, damageInfo);
                    }
                    else
                    {
                        HandleStandardHit(damageInfo, damage);
                    }
                }
                else
                {
                    HandleStandardHit(damageInfo, damage);
                }

                if (sender != null)
                {
                    // Height is zeroed so vertical offset does not tilt the direction. The vector
                    // points from the attacker to this character and is then expressed in local
                    // space. An attacker straight ahead gives local (0, 0, -1), passed to the
                    // animator as x 0 and -z 1.
                    Vector3 heroPos = transform.position;
                    Vector3 senderPos = sender.position;
                    heroPos.y = 0.0f;
                    senderPos.y = 0.0f;
                    Vector3 direction = (heroPos - senderPos).normalized;
                    Vector3 localDirection = transform.InverseTransformDirection(direction);

                    // The hit breaks a block when it is heavy or when the stats make this
                    // character vulnerable to that player's attacks.
                    bool hitIsUnblockable = damageInfo.isHeavyAttack || ((playerType == ExplorationCharacterType.Scribbler) && m_stats.vulnerableToScribblerAttacks) ||
                                            ((playerType == ExplorationCharacterType.Dragon) && m_stats.vulnerableToPatchAttacks);

                    TriggerHitTakenEvents(localDirection, damage, damageInfo.damageType, hitIsUnblockable, damageInfo.ownerOfAttack, isHeavyHit);
                }

                // Only surviving hits start the window; after a lethal hit CanTakeDamage stays
                // false until Revive, ResetKnockOut or Initialise sets it.
                StartCoroutine(BecomeVulnerable());
            }
        }

        /// <summary>
        /// Returns Critter for non-player hits. For player hits, slowdown and camera noise happen
        /// only when damage is above 0, and non-heavy Scribbler hits are deflected whenever the
        /// stats say so, whether or not this character is blocking.
        /// </summary>
        private ExplorationCharacterType HandlePlayerHit(Transform sender, int damage, DamageInfo damageInfo)
        {
            if (!IsDamageOwnerPlayer(damageInfo))
            {
                return ExplorationCharacterType.Critter;
            }

            if (damage > 0)
            {
                HitByPlayer();
            }

            ExplorationCharacterType playerType = GetPlayerType(damageInfo);
            if (playerType == ExplorationCharacterType.Scribbler && m_stats.deflectScribberAttacks && !damageInfo.isHeavyAttack)
            {
                CombatHandler combatHandler = sender.GetComponent<CombatHandler>();
                if (combatHandler != null)
                {
                    combatHandler.HitWasDeflected();
                }
            }

            return playerType;
        }

        /// <summary>
        /// A blocked hit flashes more faintly and more briefly (0.3 for 0.1 s) than a standard hit
        /// (1.0 for 0.2 s), and deflects non-heavy attacks when CanDeflectAttack allows it.
        /// </summary>
        private void HandleBlockedHit(Transform sender, int damage, DamageInfo damageInfo)
        {
            ShowBlockedHitVFX(damageInfo.vfxBlocked);
            if (damage != 0)
            {
                StartCoroutine(TakeDMG(0.3f, 0.1f));
            }

            if (sender != null && !damageInfo.isHeavyAttack)
            {
                CombatHandler combatHandler = sender.GetComponent<CombatHandler>();
                if (combatHandler != null && CanDeflectAttack())
                {
                    combatHandler.HitWasDeflected();
                }
            }
        }

        /// <summary>
        /// The hit effect is optional and the flash needs positive damage.
        /// </summary>
        private void HandleStandardHit(DamageInfo damageInfo, int dmg)
        {
            if (damageInfo.vfxHit != null)
            {
                ShowVFX(damageInfo.vfxHit, m_hitVFXSpawnPosition);
            }

            if(dmg > 0)
                StartCoroutine(TakeDMG(1.0f, 0.2f));
        }

        /// <summary>
        /// Applies damage directly, with no resistance, knockback, hit events or invulnerability
        /// window, and it ignores the visibility flag. Because CanTakeDamage is left as it is,
        /// repeated calls all land.
        /// </summary>
        public void TakeEffectDamage(int damage)
        {
            if (IsInvincible || CanTakeDamage == false || CurrentHealth <= 0)
            {
                return;
            }

            Debug.LogFormat(this, name + " took {0} effect damage", damage);

            CurrentHealth -= damage;

            if (CurrentHealth <= 0)
            {
                NoHealthRemaining();
            }
            else
            {
                if (damage > 0)
                {
                    PlayHitAudio();
                }

                StartCoroutine(TakeDMG(1.0f, 0.2f));
            }
        }

        /// <summary>
        /// Forces a heavy hit, so GetTotalResistance uses armour alone and blocking is skipped. It
        /// still goes through OnHit, so the gates in TakeDamage or a zero multiplier can stop it.
        /// </summary>
        public virtual void KillCharacter()
        {
            int damage = 100000;
            DamageInfo damageInfo = new DamageInfo();
            GetDamageInfo(ref damage, ref damageInfo);
            damageInfo.isHeavyAttack = true;

            OnHit(transform, 10000, damageInfo);
        }

        /// <summary>
        /// Posts the on-hit and health-decrease events only when Fabric has been initialised.
        /// </summary>
        private void PlayHitAudio()
        {
            if (FabricManager.IsInitialised() == true)
            {
                EventManager.Instance.PostEvent(m_sndOnHitEventID, EventAction.PlaySound);
                EventManager.Instance.PostEvent(m_sndHealthDecID, EventAction.PlaySound);
            }
        }

        /// <summary>
        /// Used by NoHealthRemaining on the lethal hit in place of PlayHitAudio, with the same
        /// initialisation check.
        /// </summary>
        private void PlayDeathAudio()
        {
            if (FabricManager.IsInitialised() == true)
            {
                EventManager.Instance.PostEvent(m_sndOnHitEventID, EventAction.PlaySound);
                EventManager.Instance.PostEvent(m_sndHealthDecID, EventAction.PlaySound);
            }
        }

        private void CheckForStatusEffect(float statusEffectChance, DamageInfo damageInfo)
        {
            // Random.Range with floats includes both ends, so a chance of 1 or more always applies
            // and a chance of 0.2 applies about one hit in five. Any elemental type not listed
            // here, including none, stuns.
            if (Random.Range(0.0f, 1.0f) <= statusEffectChance)
            {
                switch (damageInfo.elementalType)
                {
                    case ElementalType.Fire:
                        m_status.ApplyStatusEffect(StatusEffect.OnFire);
                        break;
                    case ElementalType.Ice:
                        m_status.ApplyStatusEffect(StatusEffect.Frozen);
                        break;
                    case ElementalType.Electricity:
                        m_status.ApplyStatusEffect(StatusEffect.Static);
                        break;
                    case ElementalType.Poison:
                        m_status.ApplyStatusEffect(StatusEffect.Poisoned);
                        break;
                    default:
                        m_status.ApplyStatusEffect(StatusEffect.Stunned);
                        break;
                }
            }
        }

        /// <summary>
        /// Health is already lowered when this runs. With 12 maximum and a 0.25 fraction, slowdown
        /// starts at 3 or less; camera noise starts on every damaging player hit.
        /// </summary>
        private void HitByPlayer()
        {
            if (CurrentHealth <= MaxHealth * m_stats.slowdownOnHealthRemaining)
            {
                DragonGlobalAccessor.DragonGame.StartSlowdown();
            }

            DragonGlobalAccessor.DragonGame.StartAttackCameraNoise();
        }

        /// <summary>
        /// Reopens damage after the stats invulnerability time; TakeDamage starts it once per
        /// surviving hit.
        /// </summary>
        private IEnumerator BecomeVulnerable()
        {
            yield return new WaitForSeconds(m_stats.invincibilityTimeAfterHit);
            CanTakeDamage = true;
        }

        /// <summary>
        /// Sets the flash value on every material, waits, then zeroes it. The renderer count is
        /// read before the wait, and an empty list skips both the flash and the wait.
        /// </summary>
        private IEnumerator TakeDMG(float intensity, float time)
        {
            if (m_flashRenderers != null && m_flashRenderers.Count > 0)
            {
                int renderersCount = m_flashRenderers.Count;
                for (int rendererCounter = 0; rendererCounter < renderersCount; ++rendererCounter)
                {
                    int mat_count = m_flashRenderers[rendererCounter].materials.Length;
                    for (int matIndex = 0; matIndex < mat_count; ++matIndex)
                    {
                        m_flashRenderers[rendererCounter].materials[matIndex].SetFloat(m_shaderHitPropertyID, intensity);
                    }
                }

                yield return new WaitForSeconds(time);

                for (int rendererCounter = 0; rendererCounter < renderersCount; ++rendererCounter)
                {
                    int mat_count = m_flashRenderers[rendererCounter].materials.Length;
                    for (int matIndex = 0; matIndex < mat_count; ++matIndex)
                    {
                        m_flashRenderers[rendererCounter].materials[matIndex].SetFloat(m_shaderHitPropertyID, 0.0f);
                    }
                }
            }
        }

        /// <summary>
        /// The flash coroutine starts before KnockOut disables the component. Disabling a
        /// MonoBehaviour does not stop its running coroutines, so the flash still clears.
        /// </summary>
        private void NoHealthRemaining()
        {
            PlayDeathAudio();
            StartCoroutine(TakeDMG(1.0f, 0.3f));

            KnockOut();
        }

        protected void TriggerHitTakenEvents(Vector3 hitDirection, int damage, DamageType damageType, bool hitIsUnblockable, Transform ownerOfAttack, bool isHeavyHit)
        {
            if (m_animatorController != null)
            {
                // A block against an unblockable hit shows as Broken and any other block as
                // Blocked. The full hit reaction is shown only when ShowHitAnimation allows it,
                // while the flinch always plays.
                CharacterAnimatorController.BlockAnimState blockAnimState = CharacterAnimatorController.BlockAnimState.None;
                if (m_isBlocking)
                {
                    blockAnimState = hitIsUnblockable ? CharacterAnimatorController.BlockAnimState.Broken : CharacterAnimatorController.BlockAnimState.Blocked;
                }

                if (ShowHitAnimation)
                {
                    m_animatorController.TakeHit(hitDirection.x, -hitDirection.z, isHeavyHit, blockAnimState);
                }

                m_animatorController.TakeHitFlinch(hitDirection.x, -hitDirection.z, isHeavyHit, blockAnimState);
            }

            // Combat damage raises the heavy or the light event according to isHeavyHit; Puzzle
            // damage raises only the puzzle event.
            switch (damageType)
            {
                case DamageType.Combat:
                    {
                        if (isHeavyHit)
                        {
                            if (OnHeavyHitTaken != null)
                                OnHeavyHitTaken(ownerOfAttack);
                        }
                        else
                        {
                            if (OnLightHitTaken != null)
                                OnLightHitTaken(ownerOfAttack);
                        }
                        break;
                    }
                case DamageType.Puzzle:
                    {
                        if (OnPuzzleHitTaken != null)
                            OnPuzzleHitTaken(ownerOfAttack);
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Virtual so subclasses can react when this character lands a hit; Hit calls it before
        /// checking whether the target can be damaged.
        /// </summary>
        protected virtual void TriggerHitGivenEvents(int damage, Collider other)
        {
            if (m_animatorController != null)
            {
                m_animatorController.TriggerHitGivenAnimation();
            }

            if (OnHitGiven != null)
                OnHitGiven();
        }

        /// <summary>
        /// The direction points toward the source, or uses the override, with height removed, and
        /// is negated so the push goes away from it. A positive dot product means the source is in
        /// front, so a blocking character facing it gets half force: 10 becomes 5.
        /// </summary>
        protected virtual void TriggerKnockBack(Transform damageSource, DamageInfo damageInfo)
        {
            if (damageSource == null)
            {
                return;
            }

            float knockBackForce = damageInfo.knockbackForce;

            Vector3 knockbackDirection = Vector3.zero;
            if (damageInfo.useOverrideKnockbackDirection)
            {
                knockbackDirection = damageInfo.overrideKnockbackDirection;
            }
            else
            {
                knockbackDirection = (damageSource.position - transform.position);
            }
            knockbackDirection.y = 0.0f;

            if (m_isBlocking && Vector3.Dot(knockbackDirection, transform.forward) > 0.0f)
            {
                knockBackForce = damageInfo.knockbackForce * 0.5f;
            }

            m_aiMovement.Knockback(-knockbackDirection, knockBackForce);
        }

        /// <summary>
        /// Logs an error and returns when no pool exists or the prefab is null. Otherwise it places
        /// a pooled effect at the anchor, or at the character's own position, resets its local
        /// rotation and plays it.
        /// </summary>
        protected void ShowVFX(VFXObject prefab, Transform transformPosition)
        {
            if (!VFXPool.HasInstance || prefab == null)
            {
                Debug.LogError("VFX ERROR| VFXPool.HasInstance: " + VFXPool.HasInstance + " | prefab == null : " + (prefab == null) + "  Character: " + name);
                return;
            }

            VFXObject vfxObject = VFXPool.Instance.GetFromPool(prefab, true);

            if (vfxObject != null)
            {
                if (transformPosition != null)
                {
                    vfxObject.transform.position = transformPosition.position;
                }
                else
                {
                    vfxObject.transform.position = transform.position;
                }

                vfxObject.transform.localRotation = Quaternion.identity;
                vfxObject.Play();
            }
            else
            {
                Debug.LogError("VFX ERROR Could not get the prefab from the pool: " + prefab.name + "    From Character: " + name);
            }
        }

        /// <summary>
        /// Virtual so subclasses can change how block effects are shown; the base version uses the
        /// block anchor.
        /// </summary>
        protected virtual void ShowBlockedHitVFX(VFXObject blockedHitPrefab)
        {
            ShowVFX(blockedHitPrefab, m_blockVFXSpawnPosition);
        }

        #endregion
    }
}
