/*
 * A Fire movable block that ignores attacks not owned by the current exploration player and routes
 * the rest by that player's type. A dragon's hit gets base handling, while a human's hit is
 * checked against the block's fire state.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public sealed class MovableBlockFire : MovableBlock
    {
        [SerializeField] DamageInfo m_damageInfo;
        [SerializeField] int m_baseDamage = 1;

        public override ElementalType Element
        {
            get { return ElementalType.Fire; }
        }

        public override void OnHit(Transform sender, int damage, DamageInfo damageInfo)
        {
            // The check uses the attack's owner, not sender.
            if (!DragonGlobalAccessor.DragonGame.IsCurrentExplorationPlayer(damageInfo.ownerOfAttack.gameObject))
            {
                return;
            }

            // Exploration player types other than Human and Dragon do nothing.
            switch (DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayerType())
            {
                case ExplorationCharacterType.Human:
                    OnHumanHit(sender, damage, damageInfo);
                    break;
                case ExplorationCharacterType.Dragon:
                    OnDragonHit(sender, damage, damageInfo);
                    break;
            }
        }

        void OnHumanHit(Transform sender, int damage, DamageInfo damageInfo)
        {
            //Unless its fire is decreased, the cube cannot be pushed and damages a human attacker hitting it from a valid angle.
            if (m_blockState == ElementalState.Decreased)
            {
                base.OnHit(sender, damage, damageInfo);
            }
            else if (ValidHitAngle(damageInfo))
            {
                // Damage goes to the attack's owner, and no push happens because base OnHit is
                // skipped.
                damageInfo.ownerOfAttack.GetComponent<IDamageable>().OnHit(this.transform, m_baseDamage, m_damageInfo); 
            }
        }

        void OnDragonHit(Transform sender, int damage, DamageInfo damageInfo)
        {
            // Only base handling runs here. MovableBlock.OnHit pushes only for a human, so any
            // other effect comes from the PuzzleBlock handling it calls first.
            base.OnHit(sender, damage, damageInfo);
        }
    }
}
