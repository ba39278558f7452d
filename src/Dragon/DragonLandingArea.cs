/*
 * A place the dragon can land, tied to a scene to load and an objective that unlocks it. OnEnable
 * checks availability: if progress has loaded, the area is available when the last completed
 * objective is at or beyond the unlock objective; otherwise it subscribes to the progress-loaded
 * event to try again. Land asks DragonGame to land from the sky hub into m_sceneToLoad at
 * m_forcedSpawnPoint.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace Sellaren.Dragon
{
    public class DragonLandingArea : BaseObject
    {
        [SerializeField]
        private SceneLoader.Scene m_sceneToLoad;
        [SerializeField]
        private PlayerProgress.ObjectiveCompleted m_dungeonCompletedToUnlock;
        private bool m_isAvailable = false;

        [SerializeField]
        private SceneLoader.SpawnPoint m_forcedSpawnPoint = SceneLoader.SpawnPoint.FromSkyhub;    // Note that this can be set in editor to force spawn points when landing, generally useful for dungeons

        private DragonFlightPlayerSpawner m_spawner;

        protected override void Awake()
        {
            base.Awake();
            // The spawner is found on this object or its children, and Description reads from it.
            m_spawner = GetComponentInChildren<DragonFlightPlayerSpawner>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            CheckAvailability();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (DragonGlobalAccessor.DragonGame != null)
            {
                // Drops any pending retry, so a disabled area is not re-checked when progress
                // finishes loading.
                DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= CheckAvailability;
            }
        }

        private void CheckAvailability()
        {
            // Unsubscribing first keeps a single pending retry, and also removes the handler after
            // the event has fired.
            DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= CheckAvailability;

            if (DragonGlobalAccessor.PlayerProgressManager.IsLoadedAndReady())
            {
                // Objectives are compared by enum order, so any objective completed later than the
                // unlock one also counts.
                m_isAvailable = DragonGlobalAccessor.PlayerProgress.GetLastObjectiveCompleted() >= m_dungeonCompletedToUnlock;
            }
            else
            {
                DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete += CheckAvailability;   // Try again when we have the data
            }
        }

        public bool IsAvailable()
        {
            return m_isAvailable;
        }

        public string Description()
        {
            return m_spawner.Description;
        }

        public SceneLoader.Scene GetScene()
        {
            return m_sceneToLoad;
        }

        public void Land()
        {
            DragonGlobalAccessor.DragonGame.LandFromSkyHub(m_sceneToLoad, m_forcedSpawnPoint);
        }
    }
}
