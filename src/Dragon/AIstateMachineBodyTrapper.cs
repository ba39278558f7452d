using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Enemy that places or throws traps from its trap container, and can net the companion dragon.
    /// Only a limited number of its traps may be out at once; a trap counts until it despawns.
    /// </summary>
    public class AIstateMachineBodyTrapper : AIStateMachineBodyEnemy
    {
        [Header("Traps")]
        [SerializeField]
        protected TrapSpawner m_trapSpawner;

        [SerializeField]
        private GameObject m_trapContainer;

        [SerializeField]
        private int m_maxPlacedTraps = 2;

        [SerializeField]
        private int m_maxThrownTraps = 3;

        private int m_placedTraps;
        private int m_thrownTraps;

        protected override void Awake()
        {
            base.Awake();
            if (m_trapSpawner != null)
            {
                m_trapSpawner.OnCanRespawn += OnTrapDespawned;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_trapSpawner != null)
            {
                m_trapSpawner.OnCanRespawn -= OnTrapDespawned;
            }
        }

        public override void OnDespawn()
        {
            base.OnDespawn();
            HideTrapContainer();
        }

        public bool CanSpawnTrap(bool throwingTrap)
        {
            if (m_trapSpawner == null || Current == AIState.KnockedOut)
            {
                return false;
            }
            return throwingTrap ? m_thrownTraps < m_maxThrownTraps : m_placedTraps < m_maxPlacedTraps;
        }

        public virtual bool StartSpawnTrap()
        {
            m_characterAnimatorController.SetSpawnTrap(true);
            return true;
        }

        public virtual bool EndSpawnTrap()
        {
            m_characterAnimatorController.SetSpawnTrap(false);
            HideTrapContainer();
            return true;
        }

        /// <summary>
        /// Homing throws follow the current target; without a target the throw goes straight ahead.
        /// </summary>
        public virtual bool SpawnTrap(bool shouldThrowTrap, bool homing)
        {
            m_characterAnimatorController.SetSpawnTrap(false);
            if (shouldThrowTrap)
            {
                m_trapSpawner.ThrowTrap(homing, (EnemyTarget != null && homing) ? EnemyTarget.transform : null);
                m_thrownTraps++;
            }
            else
            {
                m_trapSpawner.SpawnTrap(null);
                m_placedTraps++;
            }
            return true;
        }

        /// <summary>
        /// Nets the companion dragon when it can be trapped.
        /// </summary>
        public virtual bool SpawnPatchTrap()
        {
            Player dragon = DragonGlobalAccessor.DragonGame.GetExplorationPlayerOfType(ExplorationCharacterType.Dragon);
            if (dragon == null)
            {
                return false;
            }
            AIStateMachineBodyCompanion companion = dragon.AIBody as AIStateMachineBodyCompanion;
            if (companion == null || !companion.CanTrapPatch())
            {
                return false;
            }
            companion.TrapCompanion();
            return true;
        }

        public void ShowTrapContainer()
        {
            if (m_trapContainer != null)
            {
                m_trapContainer.SetActive(true);
            }
        }

        public void HideTrapContainer()
        {
            if (m_trapContainer != null)
            {
                m_trapContainer.SetActive(false);
            }
        }

        public void SwapNextTrap()
        {
            m_trapSpawner.SwapToNextTrap();
        }

        public void SwapRandomTrap()
        {
            m_trapSpawner.SwapToRandomTrap();
        }

        /// <summary>
        /// Thrown and placed traps share the pool, so a despawned trap frees whichever count is
        /// out.
        /// </summary>
        private void OnTrapDespawned(ISpawnable spawnable, AIPool.SpawnableType spawnableType)
        {
            if (m_thrownTraps > 0)
            {
                m_thrownTraps--;
            }
            else if (m_placedTraps > 0)
            {
                m_placedTraps--;
            }
        }
    }
}
