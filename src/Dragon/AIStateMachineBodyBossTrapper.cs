/*
 * Lets a trapper boss place or throw traps from a dedicated trap spawner, and cycle that spawner's
 * trap either in order or at random.
 */
using UnityEngine;

namespace Sellaren.Dragon{
    public class AIStateMachineBodyBossTrapper : AIstateMachineBodyTrapper
    {
        [Header("Special boss traps")]
       
        [SerializeField]
        private TrapSpawner m_bossTrapSpawner;
        public virtual bool SpawnBossTrap(bool shouldThrowTrap, bool homing)
        {
            // Clears the animator's spawn-trap flag first, whichever branch runs.
            this.m_characterAnimatorController.SetSpawnTrap(false);
            if (shouldThrowTrap)
            {
                // Without a target, the throw still happens but with no transform to home on.
                if (EnemyTarget != null && homing)
                {
                    m_bossTrapSpawner.ThrowTrap(homing, EnemyTarget.transform);
                }
                else
                {
                    m_bossTrapSpawner.ThrowTrap(homing, null);
                }

            }
            else
            {
                m_bossTrapSpawner.SpawnTrap(null);
            }
            return true;
        }

        public virtual void SwapNextBossTrap()
        {
            m_bossTrapSpawner.SwapToNextTrap();
        }

        public virtual void SwapRandomBossTrap()
        {
            m_bossTrapSpawner.SwapToRandomTrap();
        }
    }
}
