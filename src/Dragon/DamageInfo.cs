/*
 * Serializable description of one hit, edited in the inspector and filled at runtime with the
 * attacking transform, which is excluded from serialization. It carries damage type, heavy flag,
 * knockback force and direction override, elemental flags with a status-effect chance, and the VFX
 * to spawn on hit, block or killing blow.
 */
using UnityEngine;
using System;

namespace Sellaren.Dragon
{
    [Serializable]
    public class DamageInfo
    {
        [Tooltip("Signifies what type of damage is being dealt.")]
        public CombatHandler.DamageType damageType;
        [Tooltip("Heavy attacks are unblockable")]
        public bool isHeavyAttack;
		[NonSerialized]
		public Transform ownerOfAttack;

        [Tooltip("Direction Knockback Override")]
        public bool useOverrideKnockbackDirection;
        public Vector3 overrideKnockbackDirection;

        [EnumFlags]
        public ElementalType elementalType;
        [Range(0f, 1f)]
        public float chanceForStatusEffect;


        [Space]
        public VFXObject vfxHit;
        public VFXObject vfxBlocked;
        public VFXObject vfxDeathHit;

        [Range(0f, 1f)]
        public float damageFrequency = 0.25f;

        [Range(0f, 1000f)]
        [Tooltip("Knockback size")]
        public float knockbackForce = 50f;

        public bool HasElementalType
        {
            get { return elementalType != ElementalType.None; }
        }

        /// <summary>
        /// A copy that a hit can scale without changing the stats it was taken from.
        /// </summary>
        public DamageInfo Copy()
        {
            // MemberwiseClone is shallow, so the copy shares the same VFX and owner references
            // while value fields such as chances and forces can be changed independently.
            return (DamageInfo)MemberwiseClone();
        }
    }
}
