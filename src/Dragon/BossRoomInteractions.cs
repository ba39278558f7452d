/*
 * Collects the bosses spawned by one AISpawner and passes each dragon or trapper boss to every
 * configured room interaction; callers can then fire one interaction by index or show and hide
 * them all. Awake creates the boss list and subscribes to the spawner, and OnDestroy unsubscribes.
 * Instance points to whichever copy was enabled last.
 */
using System.Collections.Generic;
using UnityEngine;
using Sellaren.Dragon;

namespace Sellaren.Dragon
{
    public class BossRoomInteractions : BaseObject
    {
        [SerializeField]
        private AISpawner m_bossSpawner = null;
        /// <summary>
        /// Holds only dragon and trapper bosses. It is created in Awake before the spawner
        /// subscription, so it exists for every spawn callback.
        /// </summary>
        private List<AIStateMachineBodyEnemy> m_Bossspawnables = null;

        [SerializeField]
        private BossRoomInteraction[] m_interactions = null;

        private static BossRoomInteractions _instance = null;

        public static BossRoomInteractions Instance
        {
            get
            {
                // When nothing is registered, the scene is searched and an error is logged even if
                // the search finds a component. The result is null when none exists.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<BossRoomInteractions>();
                    Debug.LogError("Did not have a Instance of BossRoomInteractions");
                }

                return _instance;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            m_Bossspawnables = new List<AIStateMachineBodyEnemy>();

            if (m_bossSpawner != null)
            {
                m_bossSpawner.OnSpawnedInstance += OnSpawnedInstance;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            _instance = this;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // Checked first so that disabling an older copy does not clear a newer copy that
            // registered itself in its own OnEnable.
            if (_instance == this)
            {
                _instance = null;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (m_bossSpawner != null)
            {
                m_bossSpawner.OnSpawnedInstance -= OnSpawnedInstance;
            }
        }

        void OnSpawnedInstance(ISpawnable spawnable)
        {
            // The dragon component is checked first and the trapper only when the dragon is
            // missing. Spawns carrying neither are ignored and reach no interaction.
            AIStateMachineBodyBossDragon Drag = spawnable.GetBaseObject().GetComponent<AIStateMachineBodyBossDragon>();
            if (Drag)
            {
                m_Bossspawnables.Add(Drag);
                for (int I = 0; I < m_interactions.Length; I++)
                {
                    if (m_interactions[I] != null)
                    {
                        m_interactions[I].addBoss(Drag);
                    }
                }
                return;
            }
            else
            {
                AIStateMachineBodyBossTrapper Trap = spawnable.GetBaseObject().GetComponent<AIStateMachineBodyBossTrapper>();
                if (Trap)
                {
                    m_Bossspawnables.Add(Trap);
                    // As in the dragon branch, empty interaction slots are skipped.
                    for (int I = 0; I < m_interactions.Length; I++)
                    {
                        if (m_interactions[I] != null)
                        {
                            m_interactions[I].addBoss(Trap);
                        }
                    }
                    return;
                }
            }
        }

        public void TriggerInteraction ( int interactionNr )
        {
            // Only the upper bound is checked. With three interactions, 3 logs an error and
            // nothing fires, while 0 to 2 call Trigger on that entry.
            if(interactionNr >= m_interactions.Length)
            {
                Debug.LogError("No BossRoomInteraction with that Number!");
                return;
            }
            m_interactions[interactionNr].Trigger();
        }

        public void SetInteractionsActive (bool active )
        {
            if (m_interactions != null)
            {
                for (int i = 0; i < m_interactions.Length; i++)
                {
                    if (m_interactions[i] != null)
                    {
                        // Switches the interaction GameObjects themselves, so each interaction's
                        // own OnEnable and OnDisable run.
                        m_interactions[i].gameObject.SetActive(active);
                    }
                }
            }
        }
    }
}
