/*
 * A movable block whose element is Electricity. After normal hit handling, a hit with no elemental
 * type while the block is Increased strikes the sender back with its own damage settings.
 */
using UnityEngine;


namespace Sellaren.Dragon
{
	public sealed class MovableBlockElectric : MovableBlock
    {
        [SerializeField] DamageInfo m_damageInfo;
        [SerializeField] int m_baseDamage = 1;
        public override ElementalType Element
        {
            get { return ElementalType.Electricity; }
        }
        public override void OnHit(Transform sender, int damage, DamageInfo damageInfo)
        {
            base.OnHit(sender, damage, damageInfo);
            if (!damageInfo.HasElementalType && m_blockState == ElementalState.Increased)
            {
                sender.GetComponent<IDamageable>().OnHit(this.transform, m_baseDamage, m_damageInfo);
            }
        }
    }
}
