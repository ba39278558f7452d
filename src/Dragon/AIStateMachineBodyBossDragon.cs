/*
 * Extends the enemy dragon body with boss-only actions: vial damage, chains that break with
 * effects, and scripted movement along named paths. The path methods forward to the movement
 * system cast to AIPathMovement, so that component must be the path-movement type. The vial
 * methods likewise require the matching combat handler types. A static revive event from the
 * spawner is subscribed while enabled and routed to Revive.
 */
using UnityEngine;

namespace Sellaren.Dragon{
    public class AIStateMachineBodyBossDragon : AIStateMachineBodyEnemyDragon {

        [SerializeField]
        private GameObject m_chainLeft;

        [SerializeField]
        private GameObject m_chainRight;

        protected override void OnEnable()
        {
            base.OnEnable();
            // Paired with the unsubscribe in OnDisable, so a disabled boss is not revived and
            // re-enabling does not register the handler twice.
            AISpawner.OnReviveBoss += ReviveEvent;
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            AISpawner.OnReviveBoss -= ReviveEvent;
        }


        public bool MoveToNextPos()
        {
           
            this.m_movementSystem.Patrol(m_patrolSystem.GetNextPatrolPoint());
            return true;
        }

        /// <summary>
        /// Puts the animator and state into Patrol and starts patrolling before the revive
        /// animation is triggered.
        /// </summary>
        public override bool Revive()
        {
            m_characterAnimatorController.SetAIState(AIStateMachineBody.AIState.Patrol);
            Current = AIStateMachineBody.AIState.Patrol;
            Patrol();
            m_characterAnimatorController.TriggerReviveAnimation();
            return true;
        }

        public bool HitVial(int unit, int dmg, bool removeImmunityToDmg)
        {
            // The explicit cast throws InvalidCastException unless the combat handler is a
            // DragonBossCombatHandler.
            return ((DragonBossCombatHandler)m_combatHandler).TakeVialDamage(unit, dmg, removeImmunityToDmg);
        }

        public bool HitVial(int dmg, bool removeImmunityToDmg)
        {

            return ((DragonBossCombatHandler)m_combatHandler).TakeVialDamage(dmg, removeImmunityToDmg);
        }

        public bool AddStormCutterPaths(StormCutterSpawner.StormCutterPaths paths)
        {
            ((AIPathMovement)m_movementSystem).addPaths(paths);
            return true;
        }

        public bool TeleportToStartOfStormCutterPath(AIPathMovement.StormCutterPaths path)
        {
            ((AIPathMovement)m_movementSystem).teleportToStartStormCutter(path);
            return true;
        }
        public bool TraverseStormcutterPath(AIPathMovement.StormCutterPaths path)
        {
            ((AIPathMovement)m_movementSystem).TraverseStormCutterPath(path);
            return true;
        }
        public bool HasStormcutterPath()
        {
            return ((AIPathMovement)m_movementSystem).HasPath;
        }
        public bool destroyVial(int unit)
        {
            return ((EnemyDragonCombatHandler)m_combatHandler).BreakPoisionVial(unit);
        }

        public void BreakChain(BreakChainInteraction.ChainType chain)
        {
            // Any chain type other than Left is treated as the right chain and uses special effect
            // index 1; Left uses index 0.
            if (chain == BreakChainInteraction.ChainType.Left)
            {
                EnableSpecialVFX(true, 0);
                m_chainLeft.SetActive(false);
            }
            else
            {
                EnableSpecialVFX(true, 1);
                m_chainRight.SetActive(false);
            }
            m_characterAnimatorController.TriggerChainBroken();
        }


        private void ReviveEvent()
        {
            this.Revive();
        }

        /// <summary>
        /// Restores both chains and switches off every special effect, so a reused boss starts
        /// unbroken.
        /// </summary>
        public override void OnBeforeSpawn(SpawnProfileEntry profileEntry)
        {
            base.OnBeforeSpawn(profileEntry);
            if (m_chainLeft != null)
            {
                m_chainLeft.SetActive(true);
            }
            if (m_chainRight != null)
            {
                m_chainRight.SetActive(true);
            }
            if (m_specialVFXs != null)
            {
                for (int i = 0; i < m_specialVFXs.Length; ++i)
                {
                    if (m_specialVFXs[i] != null)
                    {
                        EnableSpecialVFX(false, i);
                    }
                }
            }
        }
    }
}
