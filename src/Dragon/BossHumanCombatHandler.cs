/*
 * Human boss combat handler that adds a punch attack to the base human attacks. BeginPunch enables
 * the punch damage collider, marks the current attack as Punch and spawns pooled VFX on the fist.
 * While that attack type is set, GetDamageInfo builds damage from the punch settings instead of
 * the base ones. EndPunch and EndAttacking both disable the collider, so an interrupted attack
 * does not leave it live.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class BossHumanCombatHandler : HumanCombatHandler
    {
        [SerializeField]
        private DragonPhysicalAttack m_PunchAttack;

        [SerializeField]
        private DamageInfo m_punchInfo;

        [SerializeField]
        private int m_punchdamage;

        [SerializeField]
        private VFXObject m_vfxPunch;

        private VFXObject m_currentAttack;

        /// <summary>
        /// Registers this handler with the punch attack object; skipped when no punch attack is
        /// assigned.
        /// </summary>
        protected virtual void Start()
        {
            if (m_PunchAttack != null)
                m_PunchAttack.SetHandler(this);
        }

        /// <summary>
        /// Builds a fresh DamageInfo from the serialized punch settings, so the status-chance
        /// scaling below never changes m_punchInfo itself, e.g. a stored chance of 0.4 with a
        /// modifier of 1.5 yields 0.6 for this hit while the asset keeps 0.4.
        /// </summary>
        protected override void GetDamageInfo(ref int damage, ref DamageInfo damageInfo)
        {
            if (m_attackType == AttackType.Punch)
            {
                damage = m_punchdamage;
                damageInfo = new DamageInfo();

                damageInfo.elementalType = m_punchInfo.elementalType;
                damageInfo.isHeavyAttack = m_punchInfo.isHeavyAttack;
                damageInfo.knockbackForce = m_punchInfo.knockbackForce;
                damageInfo.vfxBlocked = m_punchInfo.vfxBlocked;
                damageInfo.vfxDeathHit = m_punchInfo.vfxDeathHit;
                damageInfo.vfxHit = m_punchInfo.vfxHit;
                damageInfo.chanceForStatusEffect = m_punchInfo.chanceForStatusEffect;

                // ownerOfAttack is not serialized, so it has to be filled in here at runtime.
                damageInfo.ownerOfAttack = transform;
                damageInfo.chanceForStatusEffect *= m_status.GetModifier(ItemBonusStat.StatusEffectChance);
            }
            else
            {
                base.GetDamageInfo(ref damage, ref damageInfo);
            }
        }

        protected virtual void ShowPunchVFX()
        {
            m_currentAttack = VFXPool.Instance.GetFromPool(m_vfxPunch, true);
            if (m_currentAttack != null)
            {
                // Parenting to the punch attack transform with a zeroed local pose makes the
                // effect follow the fist for its lifetime.
                m_currentAttack.transform.SetParent(m_PunchAttack.transform);
                m_currentAttack.transform.localPosition = Vector3.zero;
                m_currentAttack.transform.localRotation = Quaternion.identity;
                m_currentAttack.Play();
            }
        }

        public override void EndAttacking()
        {
            base.EndAttacking();

            if (m_PunchAttack != null)
                m_PunchAttack.EnableDamageCollider(false);
        }

        private void BeginPunch()
        {
            if (m_PunchAttack != null)
            {
                m_PunchAttack.EnableDamageCollider(true);
                // Setting the attack type here is what routes GetDamageInfo into the punch branch
                // for hits from this collider.
                m_attackType = AttackType.Punch;
                ShowPunchVFX();
            }
        }

        private void EndPunch()
        {
            if (m_PunchAttack != null)
                m_PunchAttack.EnableDamageCollider(false);
        }
    }
}
