/*
 * Ties an enemy dragon's health and defeat to its poison vials. The health bar is computed from
 * vial health, and the vial callbacks refresh the bar and the animator. Once every vial is broken
 * the dragon is freed: it stops taking damage, its status is cleared, the free animation and music
 * play and the poisoned VFX are hidden. A _PoisonState shader value on the flash renderers is set
 * to 1 on enable and faded down by one share per destroyed vial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class EnemyDragonCombatHandler : DragonCombatHandler
    {
        [SerializeField] protected PoisonVial[] m_poisonVials;
        [SerializeField] PostFabricEvent m_musFreeDragon;

        /// <summary>
        /// The property ID is cached, so each material update skips the string lookup.
        /// </summary>
        int m_shaderPoisonStatePropertyID = Shader.PropertyToID("_PoisonState");

        [Header("Poison Effect Parameters")]
        [SerializeField] float m_posionFadeOffTime;
        [SerializeField] GameObject[] m_poisonedVFXs;

        [SerializeField] bool m_isFree;

        /// <summary>
        /// Each vial counts for twice its initial health. Example: two vials with InitialHealth 50
        /// give a maximum of 200.
        /// </summary>
        public override float HealthBarMax
        {
            get
            {
                float retValue = 0;
                for (int i = 0; i < m_poisonVials.Length; i++)
                {
                    retValue += m_poisonVials[i].InitialHealth * 2;
                }

                return retValue;
            }
        }

        /// <summary>
        /// An intact vial adds its current health plus its initial health, and a broken one adds
        /// nothing. With the two vials above, one broken and the other at 30, the bar reads 80; a
        /// vial at 0 health that is not yet broken still shows 50.
        /// </summary>
        public override float CurrentHealthbar
        {
            get
            {
                float retValue = 0;
                for (int i = 0; i < m_poisonVials.Length; i++)
                {
                    if (!m_poisonVials[i].IsBroken)
                    {
                        retValue += m_poisonVials[i].Health;
                        retValue += m_poisonVials[i].InitialHealth;
                    }
                }

                return retValue;
            }
        }

        public override int CurrentHealth
        {
            get
            {
                return m_currentHealthInternal;
            }
            protected set
            {
                if (m_currentHealthInternal == value)
                {
                    return;
                }

                m_currentHealthInternal = value;
            }
        }

        public bool IsFree
        {
            get
            {
                return m_isFree;
            }
            set
            {
                m_isFree = value;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            int rendCount = m_flashRenderers.Count;

            for (int i = 0; i < m_poisonedVFXs.Length; ++i)
            {
                m_poisonedVFXs[i].SetActive(true);
            }

            // The poison tint is only switched on for dragons that have vials.
            if (m_poisonVials.Length > 0)
            {
                for (int j = 0; j < rendCount; j++)
                {
                    m_flashRenderers[j].material.SetFloat(m_shaderPoisonStatePropertyID, 1.0f);
                }
            }
            // Invincibility is cleared on every enable; CheckIfFree is the method that sets it.
            SetInviniciblityFlag(false);
        }

        public void TriggerPoisonvialDestroyed(Transform vial)
        {
            for (int i = 0; i < m_poisonVials.Length; i++)
            {
                if (m_poisonVials[i].transform == vial)
                {
                    m_animatorController.SetVialBroken(i);
                    if (OnHealthChanged != null)
                    {
                        // The current bar value is passed as both arguments.
                        OnHealthChanged((int)CurrentHealthbar, (int)CurrentHealthbar);
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the freed state from the vials without the vial-destroyed trigger or the
        /// fade. Unlike PoisonnVialDestroyed, it also makes the dragon invincible and passes true
        /// to SetVialBroken. IsFree is assigned either way, so it returns to false while any vial
        /// is intact.
        /// </summary>
        public void CheckIfFree()
        {
            bool isFree = true;
            for (int i = 0; i < m_poisonVials.Length; i++)
            {
                if (!m_poisonVials[i].IsBroken)
                {
                    isFree = false;
                }
                else
                {
                    m_animatorController.SetVialBroken(i, true);
                }
            }

            if (isFree)
            {

                SetCanTakeDamage(false);

                m_status.ApplyStatusEffect(StatusEffect.None);
                SetInviniciblityFlag(true);

                m_animatorController.triggerFree();

                for (int i = 0; i < m_poisonedVFXs.Length; ++i)
                {
                    m_poisonedVFXs[i].SetActive(false);
                }

                if (m_musFreeDragon != null)
                {
                    m_musFreeDragon.PlayEvent();
                }
            }

            IsFree = isFree;
        }

        public void PoisonnVialDestroyed()
        {
            bool isFree = true;
            // The fade starts on every destroyed vial, whether or not the dragon is freed, and
            // lowers each renderer by one vial's share.
            StartCoroutine(RemovePoisionEffect());
            for (int i = 0; i < m_poisonVials.Length; i++)
            {
                if (!m_poisonVials[i].IsBroken)
                {
                    isFree = false;
                }
                else
                {
                    m_animatorController.SetVialBroken(i);
                }
            }


            if (isFree)
            {

                SetCanTakeDamage(false);

                m_status.ApplyStatusEffect(StatusEffect.None);

                m_animatorController.triggerFree();

                for (int i = 0; i < m_poisonedVFXs.Length; ++i)
                {
                    m_poisonedVFXs[i].SetActive(false);
                }

                if (m_musFreeDragon != null)
                {
                    m_musFreeDragon.PlayEvent();
                }
            }
            else
            {
                // Only a partial loss plays the vial-destroyed trigger; breaking the last vial
                // plays the free trigger instead.
                m_animatorController.TriggerVialDestroyed();

            }

            IsFree = isFree;
        }


        /// <summary>
        /// Returns true only when the index is in range and the vial is intact; otherwise nothing
        /// changes.
        /// </summary>
        public bool setPoisionVialDamageable(int unit, bool able)
        {
            if (unit >= 0 && m_poisonVials.Length > unit)
            {
                if (!m_poisonVials[unit].IsBroken)
                {
                    m_poisonVials[unit].CanTakeDamage = able;
                    return true;
                }

            }

            return false;
        }

        public bool BreakPoisionVial(int unit)
        {
            if (unit >= 0 && m_poisonVials.Length > unit)
            {
                if (!m_poisonVials[unit].IsBroken)
                {
                    m_poisonVials[unit].BreakIt();
                    return true;
                }

            }

            return false;
        }


        /// <summary>
        /// Enables the component of the first broken vial and returns true. Returns false when no
        /// vial is broken.
        /// </summary>
        public bool RevivePoisionVial()
        {
            for (int i = 0; i < m_poisonVials.Length; i++)
            {
                if (m_poisonVials.Length >= i)
                {
                    if (m_poisonVials[i].IsBroken)
                    {
                        m_poisonVials[i].enabled = true;
                        return true;
                    }

                }
            }

            return false;
        }


        public bool TakeVialDamage(int unit, int dmg, bool removeImmunityToDmg)
        {
            if (unit >= 0 && m_poisonVials.Length > unit)
            {
                if (!m_poisonVials[unit].IsBroken)
                {
                    // removeImmunityToDmg chooses RemoveImmunityHurt over Hurt. A broken vial or
                    // an out-of-range index logs an error and returns false.
                    if (removeImmunityToDmg)
                    {
                        m_poisonVials[unit].RemoveImmunityHurt(dmg, null);
                    }
                    else
                    {
                        m_poisonVials[unit].Hurt(dmg, null);
                    }

                    // always show flinch for vial damage
                    if (ShowHitAnimation)
                    {
                        m_animatorController.TakeHit();
                    }
                    // The flinch plays on every vial hit; the full hit reaction plays only when
                    // ShowHitAnimation allows it.
                    m_animatorController.TakeHitFlinch();

                    return true;
                }

            }

            Debug.LogError("Vial is broken or does not exist");

            return false;
        }

        /// <summary>
        /// Damages only the first intact vial, with no animation, and logs an error when every vial
        /// is broken.
        /// </summary>
        public bool TakeVialDamage(int dmg, bool removeImmunityToDmg)
        {
            for (int i = 0; i < m_poisonVials.Length; i++)
            {
                if (!m_poisonVials[i].IsBroken)
                {
                    if (removeImmunityToDmg)
                    {
                        m_poisonVials[i].RemoveImmunityHurt(dmg, null);
                    }
                    else
                    {
                        m_poisonVials[i].Hurt(dmg, null);
                    }
                    return true;
                }
            }

            Debug.LogError("No Vials able to take dmg");
            return false;
        }

        public void SetVialDamageable(bool damageable, int unit)
        {
            // unit must be a valid index into m_poisonVials; an out-of-range value throws.
            m_poisonVials[unit].SetCanTakeDmg(damageable);
        }

        public override void KillCharacter()
        {
            int damage = 100000;
            DamageInfo info = new DamageInfo();
            // GetDamageInfo fills info from the current attack stats. The info is marked heavy,
            // and the dragon hits itself as its own sender before every vial is broken.
            GetDamageInfo(ref damage, ref info);
            info.isHeavyAttack = true;
            OnHit(transform, 10000, info);

            for (int i = 0; i < m_poisonVials.Length; i++)
            {
                m_poisonVials[i].BreakIt();
            }
        }

        public void PoisionVialHurt(float dmg)
        {
            if (OnHealthChanged != null)
            {
                OnHealthChanged((int)CurrentHealthbar, (int)CurrentHealthbar);
            }
        }

        public override void ResetKnockOut()
        {
            base.ResetKnockOut();

            // A reset dragon is no longer treated as freed.
            IsFree = false;
        }

        IEnumerator RemovePoisionEffect()
        {
            // Waits one frame before the fade starts.
            yield return null;
            float timePast = 0;
            // Each destroyed vial removes 1/vialCount of the poison value over
            // m_posionFadeOffTime. Example: four vials and a 2 s fade give 0.125 per second, which
            // is about 0.25 per vial and about 0 after all four break.
            float fadeOffPerTimeUnit = (1.0f / m_poisonVials.Length) / m_posionFadeOffTime;
            int renderersCount = m_flashRenderers.Count;
            while (timePast < m_posionFadeOffTime)
            {
                float tempDeltaTime = Time.deltaTime;
                for (int i = 0; i < renderersCount; i++)
                {
                    float poisonTemp = m_flashRenderers[i].material.GetFloat(m_shaderPoisonStatePropertyID);
                    m_flashRenderers[i].material.SetFloat(m_shaderPoisonStatePropertyID, poisonTemp - (tempDeltaTime * fadeOffPerTimeUnit));
                }
                timePast += tempDeltaTime;
                yield return null;
            }
        }
    }
}
