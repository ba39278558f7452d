/*
 * Owns the scene's regions and decides where the human and dragon appear when the scene loads. One
 * instance is published through a static field in Awake and cleared in OnDisable, and the static
 * helpers forward to it only while it exists. If player progress has not loaded yet, Awake
 * collects the child regions and waits for the load-complete event before spawning the players and
 * registering the map menu. The spawn location comes from the game's spawn point: a saved
 * checkpoint, a configured scene anchor or a region-link anchor. The RegionLinker on the same
 * object carries out the placement.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Sellaren.Dragon
{
    public class RegionManager : BaseObject
    {
        /// <summary>
        /// Both events pass the region concerned; the deactivated event can pass null when no
        /// region was active before.
        /// </summary>
        public delegate void OnRegionStatusChangedHandler(Region region);
        public event OnRegionStatusChangedHandler OnRegionActivated;
        public event OnRegionStatusChangedHandler OnRegionDeactivated;

        private static RegionManager s_regionManager;
        private List<Region> m_regions;
        private Region m_activeRegion;
        /// <summary>
        /// Read at index 0, or at GetHavenholmeProgressIndex when m_ProgressGatedStartAnchor is
        /// set.
        /// </summary>
        [SerializeField] private TriggerRegionLinkEvent[] m_defaultAnchor;
        /// <summary>
        /// Makes m_defaultAnchor and m_mainAnchor be indexed by the last completed objective
        /// instead of always by their first entry.
        /// </summary>
        [SerializeField] private bool m_ProgressGatedStartAnchor;
        [SerializeField] private SceneSpawnPoint[] m_mainAnchor;
        [SerializeField]
        [FormerlySerializedAs("m_sideAnchor")]
        private SceneSpawnPoint m_bossAnchor;
        [SerializeField] private SceneSpawnPoint m_dungeonAnchor;
        [SerializeField] private SceneSpawnPoint m_fromSkyhubAnchor;
        [SerializeField] private GameObject m_mapObject;
        private RegionLinker m_regionLinker;

        private TileMapManager m_map;
        private CheckpointMapManager m_mapCheckpoints;
        private bool m_isSpawned;

        /// <summary>
        /// Indexed by the integer value of the last completed objective, 0 to 16. Its entries run
        /// from 0 to 2, so progress-gated anchor arrays need at least three entries. Example: an
        /// objective value of 6 reads entry 1.
        /// </summary>
        private int[] m_havenholmeStartingLink = new int[] { 0, 0, 0, 0, 1, 1, 1, 1, 1, 2, 2, 2, 2, 2, 2, 2, 2 };

        /// <summary>
        /// Logs each time it is read while no manager is registered; callers that only need to
        /// check should use Instanced.
        /// </summary>
        public static RegionManager Instance
        {
            get
            {
                if(s_regionManager != null)
                {
                    return s_regionManager;
                }
                else
                {
                    Debug.Log("No RegionManager instance in the scene.");
                    return null;
                }
            }
		}

        /// <summary>
        /// The static helpers check this so they do nothing, and log nothing, when no manager
        /// exists.
        /// </summary>
        public static bool Instanced { get { return s_regionManager != null; } }

        /// <summary>
        /// Builds a new array on each call, so callers cannot change the internal list through it.
        /// </summary>
        public Region[] Regions { get { return m_regions.ToArray(); } }
        public Region ActiveRegion { get { return m_activeRegion; } }

        public GameObject Map
        {
            set { m_mapObject = value; }
        }

        public bool IsSpawned { get { return m_isSpawned; } }

        /// <summary>
        /// The latest manager to register replaces any earlier one after the warning.
        /// </summary>
        private static void RegisterManager(RegionManager manager)
        {
            if (s_regionManager != null)
            {
                Debug.Log("Multiple RegionManager objects detected. Please ensure there is one per scene.");
            }
            s_regionManager = manager;
        }

        /// <summary>
        /// Only the registered manager can clear the static reference; any other caller is logged
        /// and ignored.
        /// </summary>
        private static void DeregisterManager(RegionManager manager)
        {
            if (manager == s_regionManager)
            {
                s_regionManager = null;
            }
            else
            {
                Debug.LogError("A RegionManager attempted deregistration, but the request was invalid.");
            }
        }

        /// <summary>
        /// These drop the call silently when no manager is registered. RegisterRegion also does
        /// nothing before Awake has built the region list.
        /// </summary>
        public static void RegisterRegion(Region region) { if (Instanced) { Instance.RegisterRegionInternal(region); } }
        public static void DeregisterRegion(Region region) { if (Instanced) { Instance.DeregisterRegionInternal(region); } }
        public static void SetActiveRegion(Region region, bool isSpawning = false) { if (Instanced) { Instance.SetActiveRegionInternal(region, isSpawning); } }

        /// <summary>
        /// Input stays disabled until the handler runs at the transition's idle point. Removing the
        /// handler before adding it keeps a single subscription if this is called twice.
        /// </summary>
        public void TeleportPlayersToEntrance()
        {
            DragonGlobalAccessor.DragonInputManager.DisableInput();
            TransitionLibrary.OnTransitionShouldIdle -= DoTeleportPlayersToEntranceSpawnPoint;
            TransitionLibrary.OnTransitionShouldIdle += DoTeleportPlayersToEntranceSpawnPoint;
            TransitionLibrary.StartTransition(TransitionLibrary.GetProfileFromIdentifier("Fade"), LoadingScreenType.FRONTEND);

        }
		
        /// <summary>
        /// After initialization at most one map type is set, so the two branches do not compete;
        /// false means no map menu exists.
        /// </summary>
        public bool ShowMap()
        {
            if(m_map != null)
            {
                Singleton<MenuManager>.Instance.PushMenu(typeof(TileMapManager));
                return true;
            }
            else if (m_mapCheckpoints != null)
            {
                Singleton<MenuManager>.Instance.PushMenu(typeof(CheckpointMapManager));
                return true;
            }

            return false;
        }

		/// <summary>
		/// The linker is read from this same GameObject, so both components are expected together.
		/// When progress is already loaded, Awake neither subscribes nor spawns the players itself.
		/// </summary>
		protected override void Awake()
        {
            base.Awake();
            m_regionLinker = GetComponent<RegionLinker>();
            RegisterManager(this);
            RegisterRooms();
            
            if(!DragonGlobalAccessor.PlayerProgressManager.isLoaded)
            {
                DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= InitializePlayersAndManager;
                DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete += InitializePlayersAndManager;
            }
        }
		
        /// <summary>
        /// Unsubscribes first, so it runs once per load event. A checkpoint map takes precedence:
        /// m_map is cleared so that ShowMap and the menu manager only see the checkpoint map.
        /// </summary>
        public void InitializePlayersAndManager()
        {
            DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= InitializePlayersAndManager;
            SpawnPlayers();
            if(m_mapObject != null)
            {
                m_map = m_mapObject.GetComponent<TileMapManager>();
                m_mapCheckpoints = m_mapObject.GetComponent<CheckpointMapManager>();

                if (m_mapCheckpoints != null)
                {
                    m_map = null;
                    Singleton<MenuManager>.Instance.AddCheckpointMapMenu(m_mapCheckpoints);
                }
                else if(m_map != null)
                {
                    Singleton<MenuManager>.Instance.AddTileMapMenu(m_map);
                }
            }
    
            // Set only after spawning and map registration have run.
            m_isSpawned = true;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            DeregisterManager(this);
        }

        /// <summary>
        /// Collects the Region components on this object and its children and initializes each one
        /// during Awake.
        /// </summary>
        private void RegisterRooms()
        {
            m_regions = new List<Region>();
            m_regions = new List<Region>(GetComponentsInChildren<Region>());
            for (int i = 0; i < m_regions.Count; i++)
            {
                m_regions[i].InitializeRegion();
            }
        }

        /// <summary>
        /// Setting the region that is already active does nothing and fires no event. When
        /// spawning, every other region is switched off, but the target region is not switched on
        /// here. The previous region's deactivation is announced before the new region's
        /// activation.
        /// </summary>
        private void SetActiveRegionInternal(Region region, bool isSpawning = false)
        {
            if(m_activeRegion != region)
            {
                if(isSpawning)
                {
                    for(int i = 0; i < m_regions.Count; i++)
                    {
                        if(m_regions[i] != region)
                        {
                            m_regions[i].SetActive(false);
                        }
                    }
                }

                Region previous = m_activeRegion;
                m_activeRegion = region;

                if(OnRegionDeactivated != null) { OnRegionDeactivated(previous); }
                if(OnRegionActivated != null) { OnRegionActivated(m_activeRegion); }
            }
        }

        /// <summary>
        /// Adding a region that is already listed has no effect.
        /// </summary>
        private void RegisterRegionInternal(Region region)
        {
            if (m_regions != null)
            {
                if (!m_regions.Contains(region))
                {
                    m_regions.Add(region);
                }
            }
        }

        private void DeregisterRegionInternal(Region region)
        {
            if (m_regions != null)
            {
                if (m_regions.Contains(region))
                {
                    m_regions.Remove(region);
                }
            }
        }

        /// <summary>
        /// Order of preference: a checkpoint when the game's spawn point asks for one, then a scene
        /// anchor that has a region, then an anchor from the region links. If all of these fail, an
        /// error is logged and nobody is placed.
        /// </summary>
        private void SpawnPlayers() 
        {
            DragonGlobalAccessor.DragonGame.CheckPlayersForSpawning(false, false);        

            if(DragonGlobalAccessor.DragonGame.SpawnPoint == SceneLoader.SpawnPoint.Checkpoint)
            {
                SpawnPlayersFromCheckpoint(DragonGlobalAccessor.PlayerProgress.GetLastCheckpointID());
            }
            else
            {
                SceneSpawnPoint spawnAnchor = GetAnchorFromSpawnPoint();
                TriggerRegionLinkEvent regionAnchor = null;

                if(spawnAnchor != null && spawnAnchor.Region != null)
                {
                    SpawnPlayersFromSceneAnchor(spawnAnchor);
                }
                else if ((regionAnchor = GetAnchorFromRegionLink()) != null)
                {
                    SpawnPlayersFromRegionAnchor(regionAnchor);
                }
                else
                {
                    Debug.LogError("No spawn location was found.");
                }
            }
        }

        public void SpawnPlayersFromCheckpoint(string checkpointID, bool fastTravel = false)
        {
            m_regionLinker.SpawnOnSceneCheckpoint(checkpointID, fastTravel);
        }

        private void SpawnPlayersFromSceneAnchor(SceneSpawnPoint spawnAnchor)
        {
            m_regionLinker.SpawnOnSceneAnchor(spawnAnchor);
        }

        private void SpawnPlayersFromRegionAnchor(TriggerRegionLinkEvent regionAnchor)
        {
            Debug.Log("Spawning from Anchor");
            // Does nothing without an anchor or a linker.
            if(regionAnchor != null && m_regionLinker != null)
            {
                m_regionLinker.SpawnOnLink(regionAnchor);
            }
        }

        //The link we want is going to be stored in the player progress file. This will store ints that will directly correlate to link indices and the anchor to use.
        private TriggerRegionLinkEvent GetAnchorFromRegionLink()
        {
            SceneLoader.SpawnPoint spawnPoint = DragonGlobalAccessor.DragonGame.SpawnPoint;
            PlayerProgressManager playerProgressManager = DragonGlobalAccessor.PlayerProgressManager;
            PlayerProgress playerProgress = DragonGlobalAccessor.PlayerProgress;

            // A saved link index of -1 means none is stored. In that case the progress-gated
            // default anchor is used if gating is enabled, otherwise the first default anchor.
            // While progress is not ready, the first default anchor is always returned.
            if(playerProgressManager.IsLoadedAndReady() && playerProgress.regionLinkIndex != -1)
            {
                return m_regionLinker.GetAnchorFromRegionLinkIndex(playerProgress.regionLinkIndex, playerProgress.isRegionLinkAnchorA);
            }
            else if(playerProgressManager.IsLoadedAndReady() && m_ProgressGatedStartAnchor)
            {
                return m_defaultAnchor[GetHavenholmeProgressIndex()];
            }
            else
            {
                return m_defaultAnchor[0];
            }
        }

        //The spawnpoint should always be set, therefore if we must do it based on scene spawn point.
        private SceneSpawnPoint GetAnchorFromSpawnPoint()
        {
            // Main falls back through GetCurrentMainAnchor, and FromSkyhub falls back to the main
            // anchor when it has none of its own. None returns null, so SpawnPlayers moves on to
            // the region-link anchor.
            switch (DragonGlobalAccessor.DragonGame.SpawnPoint)
            {
                case SceneLoader.SpawnPoint.None:
                    return null;
                case SceneLoader.SpawnPoint.Main:
                    return GetCurrentMainAnchor();
                case SceneLoader.SpawnPoint.Boss:
                    return m_bossAnchor;
                case SceneLoader.SpawnPoint.Dungeon:
                    return m_dungeonAnchor;
                case SceneLoader.SpawnPoint.FromSkyhub:
                    return (m_fromSkyhubAnchor != null) ? m_fromSkyhubAnchor : GetCurrentMainAnchor();
                default:
                    Debug.LogError("An Invalid spawn point was used when spawning players.");
                    return null;
            }
        }

        private SceneSpawnPoint GetCurrentMainAnchor()
        {
            // A null or empty array gives null rather than an index error.
            if (m_mainAnchor == null || m_mainAnchor.Length == 0) { return null; }
            else if (m_ProgressGatedStartAnchor)
            {
                return m_mainAnchor[GetHavenholmeProgressIndex()];
            }
            else
            {
                return m_mainAnchor[0];
            }
        }

        private void DoTeleportPlayersToEntranceSpawnPoint(TransitionProfile profile)
        {
            // Unsubscribes itself first so that it runs once per call. The transition is finished
            // and input is re-enabled even when no spawn point exists.
            TransitionLibrary.OnTransitionShouldIdle -= DoTeleportPlayersToEntranceSpawnPoint;
            SceneSpawnPoint spawnPoint = (m_fromSkyhubAnchor != null) ? m_fromSkyhubAnchor : GetCurrentMainAnchor();
            if (spawnPoint != null)
            {
                SpawnPlayersFromSceneAnchor(spawnPoint);
            }
            TransitionLibrary.FinishTransition(profile);
            DragonGlobalAccessor.DragonInputManager.EnableInput();
        }

        public int GetHavenholmeProgressIndex()
        {
            // Casts the last completed objective to int and reads the table above, so the value
            // must be within 0 to 16.
            return m_havenholmeStartingLink[(int)DragonGlobalAccessor.PlayerProgress.GetLastObjectiveCompleted()];
        }
    }
}
