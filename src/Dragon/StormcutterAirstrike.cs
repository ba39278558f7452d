/*
 * Turns the attack airstrike into one tracking beam. Each shot from the base timer stops the
 * previous beam, waits until it is back in the pool, and then spawns a new one aimed
 * m_startDistanceFromTarget away from the current target in a random direction. Update eases the
 * aim toward the target every frame and ends the airstrike once that target is knocked out.
 */
using System.Collections;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class StormcutterAirstrike : AttackAirstrike
    {
        [SerializeField]
        private float m_followSpeed = 1f;
        [SerializeField]
        private float m_startDistanceFromTarget = 2f;

        protected override void AttackTarget()
        {
            StartCoroutine(AttackTargetCoolDown());
        }

        protected override void Update()
        {
            base.Update();
            if (m_targetEnemy)
            {
                var targetPosition = m_targetEnemy.transform.position;
                targetPosition.y++;
                // The lerp factor applies per frame. For example, a deltaTime of 0.02 with speed 1
                // closes 2% of the remaining gap each frame, and Vector3.Lerp clamps the factor to
                // 1.
                m_lookatPosition = Vector3.Lerp(m_lookatPosition, targetPosition, (Time.deltaTime * m_followSpeed));
                m_projectileSpawnPoint.LookAt(m_lookatPosition);
                if (m_targetEnemy.IsKnockedOut())
                {
                    m_targetEnemy = null;
                    m_startFiring = false;
                    AirstrikeComplete();
                }
            }
        }

        private IEnumerator AttackTargetCoolDown()
        {
            if (m_attack != null)
            {
                ((DragonBeam)m_attack).Stop();
                while (((DragonBeam)m_attack).IsInPool == false)
                {
                    yield return null;
                }
            }
            
            // The index chosen by TryToAttackTarget is read only after the old beam has been
            // pooled.
            m_targetEnemy = m_enemies[m_attackingIndex];
            var targetPosition = m_targetEnemy.transform.position;
            targetPosition.y++;
            m_projectileSpawnPoint.LookAt(targetPosition);
            float randAngle = UnityEngine.Random.Range(0, 2 * UnityEngine.Mathf.PI);
            // Shifts the aim point onto a horizontal circle around the target. For example, angle
            // 0 adds the full distance on z, which is 2 by default, and Update then pulls the aim
            // back onto the target.
            targetPosition.x += UnityEngine.Mathf.Sin(randAngle) * m_startDistanceFromTarget;
            targetPosition.z += UnityEngine.Mathf.Cos(randAngle) * m_startDistanceFromTarget;
            m_lookatPosition = targetPosition;
            m_attack = SpawnProjectile();
            m_attack.Play();
        }

        public override void AirstrikeComplete()
        {
            // Delayed until the beam has returned to the pool; Update clears a knocked-out target
            // first, so it starts this only once.
            StartCoroutine(AirStrikeCompleting());
        }

        private IEnumerator AirStrikeCompleting()
        {
            if (m_attack != null)
            {
                ((DragonBeam)m_attack).Stop();
                while (((DragonBeam)m_attack).IsInPool == false)
                {
                    yield return null;
                }
            }
            // Clearing the target stops Update from tracking it or checking it for a knockout.
            m_targetEnemy = null;
            base.AirstrikeComplete();
        }
    }
}
