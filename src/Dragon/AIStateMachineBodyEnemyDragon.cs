/*
 * Adds trap behaviour to the enemy dragon: animator flags for the trap-spawning pose, a trap
 * spawner that places or throws traps, and poison-vial control. The vial methods cast
 * m_combatHandler to EnemyDragonCombatHandler, so that is the handler this body is expected to
 * carry.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Timeline;


namespace Sellaren.Dragon
{
    public class AIStateMachineBodyEnemyDragon : AIStateMachineBodyEnemy
    {
        [SerializeField] private TrapSpawner m_trapSpawner;

        #region trap code
        public bool ReviveVial()
        {
            return ((EnemyDragonCombatHandler)m_combatHandler).RevivePoisionVial();
        }
        public void SetFree()
        {
            m_characterAnimatorController.triggerFree();
        }
        /// <summary>
        /// The unit picks which vial changes; the unit numbering is kept by the combat handler.
        /// </summary>
        public void SetVialInvulnerable( int unit)
        {
            ((EnemyDragonCombatHandler)m_combatHandler).SetVialDamageable(false,unit);
        }
        public void SetVialVulnerable( int unit)
        {
            ((EnemyDragonCombatHandler)m_combatHandler).SetVialDamageable(true,unit);
        }

        public virtual bool StartSpawnTrap()
        {
            m_characterAnimatorController.SetSpawnTrap(true);
            return true;
        }
        public virtual bool EndSpawnTrap()
        {

            m_characterAnimatorController.SetSpawnTrap(false);
            return true;
        }

        public void SwapRandomTrap()
        {
            m_trapSpawner.SwapToRandomTrap();
        }

        public void SwapNextTrap()
        {
            m_trapSpawner.SwapToNextTrap();
        }


        public virtual bool SpawnTrap(bool shouldThrowTrap, bool homing)
        {
            // The spawn flag is cleared before the trap is made, so the animator leaves the trap
            // pose in both branches.
            m_characterAnimatorController.SetSpawnTrap(false);
            if (shouldThrowTrap)
            {
                // A throw homes only when homing is requested and there is a target; otherwise it
                // is passed no transform.
                if (EnemyTarget != null && homing)
                {
                    m_trapSpawner.ThrowTrap(homing, EnemyTarget.transform);
                }
                else
                {
                    m_trapSpawner.ThrowTrap(homing, null);
                }
            }
            else
            {
                m_trapSpawner.SpawnTrap(null);
            }
            return true;
        }

         protected virtual bool LOSForTrapSpawnThrow()

         {
            RaycastHit rayhit;

            // Casts 10 units forward from the trap start point against the "Enemy Attack" layer
            // only. It returns false only when the hit object has no CombatHandler, and a clear
            // path returns true.
            if (Physics.Raycast(m_trapSpawner.StartPos.position, this.transform.forward, out rayhit, 10, 1 << LayerMask.NameToLayer("Enemy Attack")))
            {
                if (rayhit.collider.GetComponent<CombatHandler>() != null)
                {
                    return true;
                }
                return false;
            }
            return true;


         }
        #endregion

    }
}
