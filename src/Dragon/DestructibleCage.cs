/*
 * Keeps a cage's open state in step with saved player progress and frees the dragons spawned
 * inside it. Dragons reported by the AISpawner are collected as they spawn. When the cage is
 * triggered, each one is set free, the freed dragon ID is saved, and the spawner is switched off
 * after its first despawn. On enable, once progress has loaded, an already freed cage jumps to its
 * opened animation and its spawner base object is hidden.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Sellaren.Dragon
{
    public class DestructibleCage : CombatInducedAnimation
    {
        [SerializeField]
        private FreedDragons m_dragonID;
        [SerializeField]
        private AISpawner m_spawner;

        /// <summary>
        /// Hashed once per instance; used to put the Animator straight into the opened state
        /// without playing the opening.
        /// </summary>
        int m_animatorOpenSilentState = Animator.StringToHash("Anim_Cage_Opened");

        private List<AIStateMachineBodyEnemyDragon> m_spawnables = null;

        protected override void Awake()
        {
            base.Awake();
            m_spawnables = new List<AIStateMachineBodyEnemyDragon>();
            if(m_spawner != null)
            {
                // Subscribed in Awake and removed in OnDestroy, so spawns are recorded for the
                // object's whole life, including while it is disabled.
                m_spawner.OnSpawnedInstance += OnSpawnedInstance;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // When progress is not ready, the query is deferred to the load-complete event.
            // QueryFreedDragon removes that handler itself, so it runs once per deferral.
            if (!DragonGlobalAccessor.PlayerProgressManager.IsLoadedAndReady())
            {
                DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete += QueryFreedDragon;
            }
            else
            {
                QueryFreedDragon();
            }
        }

        private void QueryFreedDragon()
        {
            DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= QueryFreedDragon;
            if(DragonGlobalAccessor.PlayerProgress.IsDragonFreed(m_dragonID))
            {
                OnTriggeredSilently();
                if(m_spawner != null)
                {
                    m_spawner.SetActiveBaseObject(false);
                }
            }
            else if(m_spawner != null)
            {
                m_spawner.SetActiveBaseObject(true);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_spawner != null)
            {
                m_spawner.OnSpawnedInstance -= OnSpawnedInstance;
            }
        }

        private void OnSpawnedInstance(ISpawnable spawnable)
        {
            AIStateMachineBodyEnemyDragon dragon = spawnable.GetBaseObject().GetComponent<AIStateMachineBodyEnemyDragon>();
            // Unity's bool conversion is false both for null and for a destroyed component, so
            // only live dragons are recorded.
            if ((bool)dragon)
            {
                m_spawnables.Add(dragon);
            }
        }

        protected override void OnTriggered()
        {
            base.OnTriggered();

            for (int i = 0; i < m_spawnables.Count; i++)
            {
                m_spawnables[i].SetFree();
                DragonGlobalAccessor.PlayerProgress.SaveFreedDragons(new List<FreedDragons>() { m_dragonID });

                if(m_spawner != null)
                {
                    m_spawner.OnDespawnedInstance += OnDespawnedInstance;
                }
            }
        }

        protected override void OnTriggeredSilently()
        {
            base.OnTriggeredSilently();
            ForceAnimationState(m_animatorOpenSilentState);
        }

        private void OnDespawnedInstance(ISpawnable spawnable)
        {
            // Unsubscribes before deactivating, so only the first despawn after triggering shuts
            // the spawner down.
            m_spawner.OnDespawnedInstance -= OnDespawnedInstance;
            m_spawner.gameObject.SetActive(false);
        }
    }
}
