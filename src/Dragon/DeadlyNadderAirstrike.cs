/*
 * Fires three projectiles per shot: the base one aimed at the target and two more turned
 * m_projectileRotationOffset degrees either way about world up. Only the centre projectile stays
 * in m_attack.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class DeadlyNadderAirstrike : AttackAirstrike
    {
        [SerializeField]
        private float m_projectileRotationOffset = 2;

        protected override void AttackTarget()
        {
            base.AttackTarget();
            BaseDragonAttack attack2 = SpawnProjectile();
            BaseDragonAttack attack3 = SpawnProjectile();
            attack2.transform.Rotate(Vector3.up, m_projectileRotationOffset, Space.World);
            attack3.transform.Rotate(Vector3.up, -m_projectileRotationOffset, Space.World);
            attack2.Play();
            attack3.Play();
        }
    }
}
