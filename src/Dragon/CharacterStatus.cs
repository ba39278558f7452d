/*
 * Tracks a character's single active status effect, its timed buffs and a multiplier for each
 * bonus stat. Update counts down the effect timer and every buff's time left; when the effect runs
 * out it is cleared through ApplyStatusEffect(None), and expired buffs are removed. Buffs change
 * the multipliers through RegisterBonusEffect, which GetModifier then serves to combat code.
 * Effect-specific behaviour comes from the StatusEffectData looked up for the effect type, while
 * this class exposes setters for timers, effect VFX, animator speed and frozen audio pitch.
 */
using Fabric;
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class CharacterStatus : MonoBehaviour
    {
        [SerializeField]
        [ReadOnly]
        private bool m_isKnockedOut;

        [SerializeField]
        [ReadOnly]
        private StatusEffect m_currentEffectType = StatusEffect.None;

        [SerializeField]
        [ReadOnly]
        private bool m_isTrapped;

        [SerializeField]
        [ReadOnly]
        private bool m_isAirstrike;

        /// <summary>
        /// Multiplier per stat, starting at 1 as the neutral value; bonuses are added as offsets
        /// from 1, so several buffs stack additively rather than multiplying.
        /// </summary>
        private Dictionary<ItemBonusStat, float> m_bonusEffects = new Dictionary<ItemBonusStat, float>();
        /// <summary>
        /// Active buffs with their remaining time and spawned VFX; each buff item appears at most
        /// once.
        /// </summary>
        private Dictionary<BuffItem, BuffRuntimeData> m_currentBuffs = new Dictionary<BuffItem, BuffRuntimeData>();

        private StatusEffectData m_currentEffectData;
        private VFXObject m_currentEffectVFX;
        /// <summary>
        /// Counts down to the end of the current effect; reaching zero clears it.
        /// </summary>
        private float m_effectTimer;
        /// <summary>
        /// Counts down to the next ExecuteSpecial call of the current effect data.
        /// </summary>
        private float m_effectSpecialTimer;

        private CharacterAnimatorController m_animatorController;
        private CombatHandler m_combatHandler;
        private Rigidbody m_rigidbody;
        [SerializeField]
        private string m_frozenAudioComponentName;
        private Fabric.Component m_frozenAudioComponent;

        [ReadOnly]
        public MovementState movementState;
        [SerializeField]
        private Transform m_headJoint;
        [SerializeField]
        private Transform m_rootJoint;

        public bool IsKnockedOut
        {
            get { return m_isKnockedOut; }
            // Knocking out clears any status effect first and locks position as well as rotation;
            // reviving only restores the rotation lock.
            set
            {
                m_isKnockedOut = value;
                if (m_isKnockedOut)
                {
                    ApplyStatusEffect(StatusEffect.None);
                }
                FreezeRigidbody(m_isKnockedOut);
            }
        }

        public bool IsTrapped
        {
            get { return m_isTrapped; }
            set { m_isTrapped = value; }
        }

        public bool IsAirstrike
        {
            get { return m_isAirstrike; }
            set { m_isAirstrike = value; }
        }

        public bool IsPoisoned
        {
            get { return m_currentEffectType == StatusEffect.Poisoned; }
        }

        public bool IsStatic
        {
            get { return m_currentEffectType == StatusEffect.Static; }
        }

        public bool IsFrozen
        {
            get { return m_currentEffectType == StatusEffect.Frozen; }
        }

        public bool IsOnFire
        {
            get { return m_currentEffectType == StatusEffect.OnFire; }
        }

        public bool IsStunned
        {
            get { return m_currentEffectType == StatusEffect.Stunned; }
        }

        private void Awake()
        {
            // Seeds every stat with 1 by casting indices 0 to count-1, which covers all stats only
            // if the enum values run from zero without gaps.
            for (int count = System.Enum.GetValues(typeof(ItemBonusStat)).Length, i = 0; i < count; i++)
            {
                ItemBonusStat stat = (ItemBonusStat)i;
                m_bonusEffects.Add(stat, 1f);
            }

            m_animatorController = GetComponent<CharacterAnimatorController>();
            m_combatHandler = GetComponent<CombatHandler>();
            m_rigidbody = GetComponent<Rigidbody>();
        }

        private void Start()
        {
            SetupAnimator();

            // Without an initialised Fabric manager the frozen audio component stays null and
            // SetFrozenAudioPitch does nothing.
            if (FabricManager.IsInitialised())
            {
                m_frozenAudioComponent = FabricManager.Instance.GetComponentByName(m_frozenAudioComponentName);
            }
        }

        /// <summary>
        /// Public so the status reference can be pushed again into the animator's
        /// StatusStateBehaviour states.
        /// </summary>
        public void SetupAnimator()
        {
            Animator animator = GetComponent<Animator>();
            if (animator != null)
            {
                StatusStateBehaviour[] behaviours = animator.GetBehaviours<StatusStateBehaviour>();
                for (int count = behaviours.Length, i = 0; i < count; i++)
                {
                    behaviours[i].status = this;
                }
            }
        }

        public void FreezeRigidbody(bool freeze)
        {
            if (m_rigidbody != null)
            {
                // Unfreezing still keeps rotation frozen, so the body never tips over under
                // physics.
                m_rigidbody.constraints = freeze ? RigidbodyConstraints.FreezeAll : RigidbodyConstraints.FreezeRotation;
            }
        }

        public void RegisterBonusEffect(ItemBonusEffect bonusEffect)
        {
            // Adds the bonus as an offset from 1, e.g. modifiers of 1.5 and 1.2 on the same stat
            // give 1 + 0.5 + 0.2 = 1.7; unregistering subtracts the same offset, so apply and
            // remove must use equal values.
            m_bonusEffects[bonusEffect.effect] += bonusEffect.modifier - 1f;
        }

        public void UnregisterBonusEffect(ItemBonusEffect bonusEffect)
        {
            m_bonusEffects[bonusEffect.effect] -= bonusEffect.modifier - 1f;
        }

        public float GetModifier(ItemBonusStat stat)
        {
            return m_bonusEffects[stat];
        }

        public void ApplyStatusEffect(StatusEffect statusEffect)
        {
            // Re-applying the active effect only resets it; with None already active this does
            // nothing.
            if (statusEffect == m_currentEffectType)
            {
                ResetCurrentStatusEffect();
            }
            else if (statusEffect == StatusEffect.None || m_currentEffectType == StatusEffect.None)
            {
                // The IsFree block applies only when the handler's exact type is
                // EnemyDragonCombatHandler, not a subclass; such a free enemy dragon can still
                // have its effect cleared but gains no new one.
                if ((m_combatHandler.GetType() != typeof(EnemyDragonCombatHandler)) || !((EnemyDragonCombatHandler)m_combatHandler).IsFree || statusEffect == StatusEffect.None)
                {
                    ApplyNewStatusEffect(statusEffect);
                }
            }
        }

        private void ResetCurrentStatusEffect()
        {
            // Nothing to reset when no effect or no effect data is active.
            if (m_currentEffectType != StatusEffect.None && m_currentEffectData != null)
            {
                m_currentEffectData.ResetEffect(this);
            }
        }

        private void ApplyNewStatusEffect(StatusEffect newEffect)
        {
            // The old effect is ended, its VFX stopped and its shader flag zeroed before the new
            // type is stored.
            if (m_currentEffectType != StatusEffect.None)
            {
                RemoveCurrentStatusEffect();
            }

            m_currentEffectType = newEffect;
            // The looked-up data may be null, for example for None, so SetupNewEffect and the
            // update loop guard against it.
            m_currentEffectData = DragonGlobalAccessor.DragonGame.GetStatusEffectData(m_currentEffectType);

            SetupNewEffect();

            // Clearing to None triggers no animation.
            if (m_currentEffectType != StatusEffect.None)
            {
                m_animatorController.TriggerStatusEffect(m_currentEffectType);
            }
        }

        private void SetupNewEffect()
        {
            if (m_currentEffectData != null)
            {
                // Tells the effect data whether this character is a human.
                m_currentEffectData.SetupEffect(this, m_combatHandler.CharacterType == ExplorationCharacterType.Human);
                // Shader properties go to 1 on setup and back to 0 in RemoveCurrentStatusEffect.
                m_currentEffectData.SetShaderProperties(m_combatHandler.FlashRenderers, 1f);
            }
        }

        public void SetEffectTimer(float newTime)
        {
            m_effectTimer = newTime;
        }

        public void SetEffectSpecialTimer(float newTime)
        {
            m_effectSpecialTimer = newTime;
        }

        private void RemoveCurrentStatusEffect()
        {
            StopCurrentVFX();

            if (m_currentEffectData != null)
            {
                m_currentEffectData.EndEffect(this);
                m_currentEffectData.SetShaderProperties(m_combatHandler.FlashRenderers, 0f);
            }
            m_currentEffectType = StatusEffect.None;
            m_currentEffectData = null;
        }

        public void ApplyEffectDamage(int damage)
        {
            if (m_combatHandler != null)
            {
                m_combatHandler.TakeEffectDamage(damage);
            }
        }

        private void Update()
        {
            UpdateStatusEffects();
            UpdateBuffs();
        }

        private void UpdateStatusEffects()
        {
            if (m_currentEffectType == StatusEffect.None)
            {
                return;
            }

            // Both timers only move here and through their setters, so effect data controls
            // duration and special interval by writing them.
            m_effectTimer -= Time.deltaTime;
            m_effectSpecialTimer -= Time.deltaTime;

            // Expiry goes through ApplyStatusEffect(None), which runs the full removal path.
            if (m_effectTimer <= 0f)
            {
                ApplyStatusEffect(StatusEffect.None);
                return;
            }

            // Once the special timer is at or below zero, ExecuteSpecial runs every frame until
            // the timer is set above zero again.
            if (m_effectSpecialTimer <= 0f && m_currentEffectData != null)
            {
                m_currentEffectData.ExecuteSpecial(this);
            }
        }

        private void UpdateBuffs()
        {
            // Iterates over a copy of the keys because RemoveBuff deletes entries, and changing a
            // Dictionary while enumerating it throws.
            List<BuffItem> buffKeys = new List<BuffItem>(m_currentBuffs.Keys);
            for (int count = buffKeys.Count, i = 0; i < count; i++)
            {
                BuffItem buff = buffKeys[i];
                m_currentBuffs[buff].timeLeft -= Time.deltaTime;
                if (m_currentBuffs[buff].timeLeft <= 0f)
                {
                    RemoveBuff(buff);
                }
            }
        }

        public void PlayShockAnimation()
        {
            m_animatorController.TriggerShockEffect();
        }

        public void EndShockAnimation()
        {
            m_animatorController.ResetShockEffect();
        }

        public void EndStunnedAnimation()
        {
            m_animatorController.EndStunnedEffect();
        }

        public void SetFrozenAudioPitch(float audioPitch)
        {
            if (m_frozenAudioComponent != null)
            {
                m_frozenAudioComponent.SetPitch(audioPitch);
            }
        }

        public void SetAnimatorSpeed(float speed)
        {
            m_animatorController.SetAnimatorSpeed(speed);
        }

        public void ApplyEffectVFX(VFXObject vfxPrefab, bool parentIsHead)
        {
            // Only one status VFX is tracked, so the previous one is stopped before a new one is
            // taken from the pool.
            StopCurrentVFX();

            m_currentEffectVFX = VFXPool.Instance.GetFromPool(vfxPrefab, true);
            if (m_currentEffectVFX != null)
            {
                // The effect is attached either to the head joint or the root joint and zeroed
                // locally so it sits on that joint.
                m_currentEffectVFX.transform.SetParent(parentIsHead ? m_headJoint : m_rootJoint);
                m_currentEffectVFX.transform.localPosition = Vector3.zero;
                m_currentEffectVFX.transform.localRotation = Quaternion.identity;
                m_currentEffectVFX.SetPrefabRef(vfxPrefab);
                m_currentEffectVFX.Play();
            }
        }

        private void StopCurrentVFX()
        {
            if (m_currentEffectVFX != null)
            {
                m_currentEffectVFX.Stop();
                m_currentEffectVFX = null;
            }
        }

        public void ApplyBuff(BuffItem buff)
        {
            BuffRuntimeData data;
            if (m_currentBuffs.TryGetValue(buff, out data))
            {
                // Re-applying an active buff resets its time to the full effect time without
                // registering its bonuses again, so repeats do not stack.
                m_currentBuffs[buff].timeLeft = buff.effectTime;
            }
            else
            {
                for (int count = buff.bonusEffects.Length, i = 0; i < count; i++)
                {
                    RegisterBonusEffect(buff.bonusEffects[i]);
                }

                // A null VFX from the pool is still stored; RemoveBuff checks for it.
                VFXObject vfxObject = VFXPool.Instance.GetFromPool(buff.effectVFXPrefab, true);
                if (vfxObject != null)
                {
                    vfxObject.transform.SetParent(transform);
                    vfxObject.transform.localPosition = Vector3.zero;
                    vfxObject.transform.localRotation = Quaternion.identity;

                    vfxObject.Play();
                }

                m_currentBuffs.Add(buff, new BuffRuntimeData(buff.effectTime, vfxObject));
            }
        }

        private void RemoveBuff(BuffItem buff)
        {
            BuffRuntimeData data;
            if (m_currentBuffs.TryGetValue(buff, out data))
            {
                // Unregisters the same bonus array that was registered, which keeps the stat
                // multipliers balanced only if that array is unchanged while the buff runs.
                for (int count = buff.bonusEffects.Length, i = 0; i < count; i++)
                {
                    UnregisterBonusEffect(buff.bonusEffects[i]);
                }

                if (data.vfxObject != null)
                {
                    data.vfxObject.Stop();
                }

                m_currentBuffs.Remove(buff);
            }
        }

        /// <summary>
        /// Mutable holder so UpdateBuffs can decrement timeLeft in place through the dictionary
        /// lookup.
        /// </summary>
        private class BuffRuntimeData
        {
            public float timeLeft;
            public VFXObject vfxObject;

            public BuffRuntimeData(float timeLeft, VFXObject vfxObject)
            {
                this.timeLeft = timeLeft;
                this.vfxObject = vfxObject;
            }
        }
    }
}
