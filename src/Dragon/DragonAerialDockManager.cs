/*
 * Places the sky player at an aerial spawner when the flight hub starts. Awake falls back to the
 * starter spawner when no current spawner has been serialized. Init, reached through
 * InitializePlayersAndManager, sets up the sky player, initializes every spawner and picks the one
 * whose landing-area scene matches the air-hub scene mapped from the last land checkpoint. It then
 * moves the sky player onto that spawner's pose and starts its spawn. If no spawner matches, the
 * spawner chosen in Awake is used.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class DragonAerialDockManager : Singleton<DragonAerialDockManager>
    {
        [SerializeField]
        private DragonFlightPlayerSpawner[] m_spawners;

        [SerializeField, HideInInspector]
        private DragonFlightPlayerSpawner m_starterSpawner;
        public DragonFlightPlayerSpawner StarterSpawner
        {
            get { return m_starterSpawner; }
        }

        [SerializeField, HideInInspector]
        private DragonFlightPlayerSpawner m_currentSpawner;
        public DragonFlightPlayerSpawner CurrentSpawner
        {
            get { return m_currentSpawner; }
        }

        public DragonFlightPlayerSpawner[] Spawners
        {
            get { return m_spawners; }
        }

        protected override void Awake()
        {
            base.Awake();
            if (m_currentSpawner == null)
            {
                m_currentSpawner = m_starterSpawner;
            }
        }

        public void InitializePlayersAndManager()
        {
            Init();
        }

        private void CheckForSkyPlayer()
        {
            InitializePlayersAndManager();
        }

        private void Init()
        {
            DragonGlobalAccessor.DragonGame.InitializeSkyPlayer();

            SceneLoader.Scene lastLandCheckpointScene = DragonGlobalAccessor.PlayerProgress.GetLastLandCheckpointScene();
            // The land checkpoint scene is mapped to its air-hub counterpart, because spawners are
            // compared by the scene of the landing area they sit under.
            lastLandCheckpointScene = SceneLoader.GetAirHubSceneSpawner(lastLandCheckpointScene);

            for (int i = 0; i < m_spawners.Length; i++)
            {
                // Initialize has to run before GetScene, because GetScene reads the landing area
                // that Initialize looks up.
                m_spawners[i].Initialize();

                // The loop does not stop at the first match, so when several spawners share the
                // scene the last one in the array wins.
                if (m_spawners[i].GetScene() == lastLandCheckpointScene)
                {
                    m_currentSpawner = m_spawners[i];
                }
            }

            SpawnPlayerOnSpawner(m_currentSpawner);
        }

        private void SpawnPlayerOnSpawner(DragonFlightPlayerSpawner spawner)
        {
            Debug.Log("Spawning from " + spawner.Description);
            SkyPlayer skyPlayer = DragonGlobalAccessor.DragonGame.GetSkyPlayer();
            // Position and rotation are copied together so the player starts facing the way the
            // spawner faces.
            skyPlayer.transform.SetPositionAndRotation(spawner.transform.position, spawner.transform.rotation);
            skyPlayer.StartSpawning();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }

}
