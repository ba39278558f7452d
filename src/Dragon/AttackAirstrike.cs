/*
 * Runs an airstrike that shoots pooled projectiles at enemies found near the player.
 * StartAirstrike collects the enemy components inside AttackRadius and resets the target index,
 * but nothing fires until BeginFiring, which the animation reaches through AttackAnimationEvents,
 * starts the timers. Update then counts down the lifetime and fires every m_delayBetweenShots
 * seconds, each shot moving round-robin to the next enemy that is active and alive. The airstrike
 * completes when the time runs out or no such enemy remains.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class AttackAirstrike : Airstrike
    {
        [SerializeField]
        private float m_lifeTime = 10;
        [SerializeField]
        private float m_delayBetweenShots = 2;
        [SerializeField]
        private int m_damage = 50;
        [SerializeField]
        private DamageInfo m_projectileDamageInfo;
        [SerializeField]
        private float m_attackRadius = 20;
        [SerializeField]
        private BaseDragonAttack m_dragonAttackPrefab;
        [SerializeField]
        protected Transform m_projectileSpawnPoint;
        private int m_enemyLayerMask;
        private float m_lifeTimer;
        private float m_shotTimer;
        protected bool m_startFiring = false;
        private int m_playerAttackLayer;

        protected List<AIStateMachineBodyEnemy> m_enemies = new List<AIStateMachineBodyEnemy>();
        /// <summary>
        /// It holds 20 colliders, so OverlapSphereNonAlloc reports at most 20 hits per airstrike
        /// and any further enemies in range are ignored.
        /// </summary>
        private Collider[] m_colliderCache = new Collider[20];

        /// <summary>
        /// Starts at -1 so the first step in TryToAttackTarget lands on index 0.
        /// </summary>
        protected int m_attackingIndex = -1;
        protected AIStateMachineBodyEnemy m_targetEnemy;

        public override AirstrikeType Type { get { return AirstrikeType.Attack; } }

        /// <summary>
        /// These hold the last aim point and the last spawned projectile, and subclasses read and
        /// replace both.
        /// </summary>
        protected Vector3 m_lookatPosition;
        protected BaseDragonAttack m_attack;

        public float AttackRadius
        {
            get { return m_attackRadius; }
            set { m_attackRadius = value; }
        }
        public Collider[] ColliderCache
        {
            get { return m_colliderCache; }
            set { m_colliderCache = value; }
        }

        private void Awake()
        {
            // This is a layer index given to each projectile, while m_enemyLayerMask is the bit
            // mask form that the overlap query needs.
            m_playerAttackLayer = LayerMask.NameToLayer("Player Attack");
            m_enemyLayerMask = 1 << LayerMask.NameToLayer("Enemy");
            // It is set once here, so the DamageInfo handed to every projectile names this
            // transform as the attack's owner.
            m_projectileDamageInfo.ownerOfAttack = transform;
        }

        protected override void StartAirstrike(Vector3 playerPosition)
        {
            base.StartAirstrike(playerPosition);
            // A fresh list is made on each start, so enemies from an earlier run are dropped, and
            // colliders without an AIStateMachineBodyEnemy are skipped.
            m_enemies = new List<AIStateMachineBodyEnemy>();
            int amt = Physics.OverlapSphereNonAlloc(playerPosition, AttackRadius, ColliderCache, m_enemyLayerMask);
            for (int i = 0; i < amt; i++)
            {
                AIStateMachineBodyEnemy aIStateMachineBodyEnemy = ColliderCache[i].GetComponent<AIStateMachineBodyEnemy>();
                if (aIStateMachineBodyEnemy != null)
                {
                    m_enemies.Add(aIStateMachineBodyEnemy);
                }
            }
            // These are reset so firing waits for BeginFiring and the search for the first target
            // begins at index 0.
            m_attackingIndex = -1;
            m_startFiring = false;
        }

        protected virtual void Update()
        {
            if (!m_startFiring)
            {
                return;
            }
            // The timer is checked before it is decremented, so completion comes one frame after
            // it crosses zero, and a shot can still fire on the crossing frame.
            if (m_lifeTimer <= 0)
            {
                AirstrikeComplete();
                m_startFiring = false;
                return;
            }
            m_lifeTimer -= Time.deltaTime;
            m_shotTimer -= Time.deltaTime;
            // BeginFiring zeroes m_shotTimer, so the first shot fires on the first frame after it
            // is called. For example, a lifetime of 10 and a delay of 2 give shots near 0, 2, 4, 6
            // and 8 seconds.
            if (m_shotTimer <= 0)
            {
                TryToAttackTarget();
                m_shotTimer = m_delayBetweenShots;
            }
        }

        public void BeginFiring()
        {
            // If StartAirstrike found nobody, the airstrike ends at once and the model is never
            // hidden.
            if (m_enemies.Count == 0)
            {
                AirstrikeComplete();
                return;
            }
            AirstrikeEvents.StopBeingAfraid();
            if (m_camera != null)
            {
                DragonCameraEvents.TransitionToPlayerCamera(m_blendToPlayerCamera);
            }
            m_startFiring = true;
            m_lifeTimer = m_lifeTime;
            m_shotTimer = 0;
            m_model.SetActive(false);
        }

        private void TryToAttackTarget()
        {
            int enemyCount = m_enemies.Count;
            if (enemyCount == 0)
            {
                return;
            }
            // Steps past the last target, wrapping back to 0.
            m_attackingIndex++;
            if (m_attackingIndex >= enemyCount)
            {
                m_attackingIndex = 0;
            }
            // This stays true only when the scan finds no enemy that is active and above zero
            // life.
            bool activeEnemyFound = true;
            // Each enemy is checked at most once. For example, with 3 enemies and index 2 after
            // the last shot, the step wraps to 0 and the scan tries 0, 1 and 2, stopping on the
            // first live one.
            for (int i = 0; i < enemyCount; i++)
            {
                if ((m_enemies[m_attackingIndex].gameObject.activeSelf == true) && (m_enemies[m_attackingIndex].GetCurrentLife() > 0))
                {
                    activeEnemyFound = false;
                    break;
                }
                m_attackingIndex++;
                if (m_attackingIndex >= enemyCount)
                {
                    m_attackingIndex = 0;
                }
            }
            // Every gathered enemy is inactive or dead, so the airstrike ends early.
            if (activeEnemyFound == true)
            {
                AirstrikeComplete();
                m_startFiring = false;
                return;
            }
            AttackTarget();
        }

        protected virtual void AttackTarget()
        {
            m_targetEnemy = m_enemies[m_attackingIndex];
            Vector3 targetPosition = m_targetEnemy.transform.position;
            // Aims one unit above the enemy's pivot.
            targetPosition.y++;
            m_projectileSpawnPoint.LookAt(targetPosition);
            m_lookatPosition = targetPosition;
            // Only the latest projectile is kept, and subclasses read it.
            m_attack = SpawnProjectile();
            m_attack.Play();
        }

        protected BaseDragonAttack SpawnProjectile()
        {
            // The projectile is taken from VFXPool rather than instantiated, then given damage and
            // the Player Attack layer before the caller plays it.
            var fireball = (BaseDragonAttack)VFXPool.Instance.GetFromPool(m_dragonAttackPrefab, true);
            fireball.Setup(m_projectileSpawnPoint, m_projectileSpawnPoint, Vector3.zero);
            fireball.SetDamageInfo(m_damage, m_projectileDamageInfo);
            fireball.gameObject.layer = m_playerAttackLayer;
            return fireball;
        }
    }
}
