/*
 * Maps a Scene enum to scene names, localization text IDs, spawn points, loading-screen types,
 * game states and air-hub scenes through six parallel static lists indexed by the enum's integer
 * value, and loads scenes from asset bundles in a coroutine. A load first sets up the asset-bundle
 * manifest once per instance. It may pass through a "Loading" scene that collects garbage, tears
 * down game UI and reloads player progress. It then loads the target level, waits for a
 * controller, and reports to DragonGame in a fixed order. All six lists hold 24 entries, so a new
 * scene needs an entry at the same position in every list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Asset bundle directory MUST be lower case
    /// </summary>
    
    public class SceneLoader
    {
        //-------------------------------------------------------------------
        // [ENUMS]
        //-------------------------------------------------------------------

        public enum Scene
        {
            /// <summary>
            /// Each member's integer value is its index into every static list below, so
            /// BloodBriar_Dungeon reads entry 0 of each.
            /// </summary>
            BloodBriar_Dungeon,             // Dungeons of Blood Briar
            BloodBriar_Exploration,         // Exteriors of Blood Briar

            /// <summary>
            /// The explicit 3 skips index 2, whose list entries belong to BB_SafeZone, which has no
            /// member; 6 and 9 skip HH_SafeZone and VM_SafeZone at 5 and 8 the same way.
            /// </summary>
            Havenholm_Dungeon = 3,          // Dungeons of Havenholm
            Havenholm_Exploration,          // Exteriors of Havenholm

            ValkasMountain_Dungeon = 6,     // Dungeons of ValkasMountain
            ValkasMountain_Exploration,     // Exteriors of ValkasMountain

            Intro = 9,
            /// <summary>
            /// Index 10; LoadSceneFromAB compares against this member to decide whether to destroy
            /// the game UI and to skip the controller wait.
            /// </summary>
            Frontend,                       // FrontEnd menu
            SkyHub,                         // Hub room from which we can select destination
            Havenholm_Boss,
            ValkasMountain_Boss,
            BloodBriar_Boss,
            Combat_Test,                    // Combat test scene
            Dialogue_Test,                  // Dialogue test scene
            /// <summary>
            /// Side islands occupy indexes 17 to 22, the range IsSceneSideIsland tests member by
            /// member.
            /// </summary>
            Havenholme_SideIsland_1,
            Valkas_SideIsland_1,
            BloodBriar_SideIsland_1,
            Havenholme_SideIsland_2,
            Valkas_SideIsland_2,
            BloodBriar_SideIsland_2,
            /// <summary>
            /// Index 23, the last entry of every list; its scene name is Vanaheim_v2.
            /// </summary>
            Vanaheim
        }

        /// <summary>
        /// Per-scene default spawn kind, read by GetSceneSpawnFromScene from m_sceneSpawnPoints.
        /// </summary>
        public enum SpawnPoint
        {
            None,
            Main,
            Boss,
            Dungeon,
            Checkpoint,
            FromSkyhub
        }

        // -------------------------------------------------------------------
        // [PRIVATE_VARIABLES]
        // -------------------------------------------------------------------

        public string SceneToLoad;
        /// <summary>
        /// Set by AwakeAssetbundle so the asset-bundle manager is set up at most once per
        /// SceneLoader instance.
        /// </summary>
        private bool m_isAssetBundleInitialized;

        //-------------------------------------------------------------------
        // [DATA]
        //-------------------------------------------------------------------

        private static List<string> m_sceneNames = new List<string>()
        {
            "BB_DungeonZone",
            "BB_ExplorationZone",
            "BB_SafeZone",

            "HH_DungeonZone",
            "HH_ExplorationZone",
            "HH_SafeZone",

            "VM_DungeonZone",
            "VM_ExplorationZone",
            "VM_SafeZone",

            "Intro",
            "FrontEnd",
            "SkyHub",

            "HH_BossZone",
            "VM_BossZone",
            "BB_BossZone",

            "Combat_Test",
            "Dialogue_Test",

            "HH_SideIslandZone",
            "VM_SideIslandZone",
            "BB_SideIslandZone",
            "HH_SideIslandZone_2", 
            "VM_SideIslandZone_2",
            "BB_SideIslandZone_2",

            "Vanaheim_v2"
        };
        
        /// <summary>
        /// Localization text IDs by scene index; the entries for safe zones, intro, front end and
        /// test scenes are empty.
        /// </summary>
        private static List<string> m_sceneNamesLocalization = new List<string>()
        {
            "TID_NAME_BLOOD_BRIAR_DUNGEON",
            "TID_NAME_BLOOD_BRIAR",
            "",
            
            "TID_NAME_HAVENHOLME_DUNGEON",
            "TID_NAME_HAVENHOLME",
            "",
            
            "TID_NAME_VALKAS_MOUNTAIN_DUNGEON",
            "TID_NAME_VALKAS_MOUNTAIN",
            "",

            "",
            "",
            "TID_NAME_AIR_HUB",
            
            "TID_NAME_HAVENHOLME_BOSS",
            "TID_NAME_VALKAS_MOUNTAIN_BOSS",
            "TID_NAME_BLOOD_BRIAR_BOSS",

            "",
            "",
            
            "TID_NAME_ODINS_OBLIVION",
            "TID_NAME_MALHALLA",
            "TID_NAME_BITTERTHORN_BRIG",
            "TID_NAME_TIMBERJACK_HOLLOW",
            "TID_NAME_GLACIER_ISLAND", 
            "TID_NAME_WILDWEED_WOODS",
            "TID_NAME_VANAHEIM"
            
        };
        
        /// <summary>
        /// Default spawn point by scene index: Main for zones, tests, side islands and Vanaheim,
        /// None for intro, front end and hub, and Boss for the three boss scenes.
        /// </summary>
        private static List<SpawnPoint> m_sceneSpawnPoints = new List<SpawnPoint>()
        {
            // bb
            SpawnPoint.Main,
            SpawnPoint.Main,
            SpawnPoint.Main,
            
            // hh
            SpawnPoint.Main,
            SpawnPoint.Main,
            SpawnPoint.Main,
            
            // vm
            SpawnPoint.Main,
            SpawnPoint.Main,
            SpawnPoint.Main,
            
            // misc
            SpawnPoint.None,
            SpawnPoint.None,
            SpawnPoint.None,

            // boss
            SpawnPoint.Boss,
            SpawnPoint.Boss,
            SpawnPoint.Boss,

            // test
            SpawnPoint.Main,
            SpawnPoint.Main,

            // sideislands
            SpawnPoint.Main,
            SpawnPoint.Main,
            SpawnPoint.Main,
            SpawnPoint.Main,
            SpawnPoint.Main,
            SpawnPoint.Main,
            SpawnPoint.Main,

        };

        /// <summary>
        /// Loading screen by scene index; all three dungeon zones share DUNGEON, the hub gets
        /// AIR_HUB, and the two test scenes reuse FRONTEND.
        /// </summary>
        private static List<LoadingScreenType> m_loadingSceneType = new List<LoadingScreenType>()
        {
            // bb
            LoadingScreenType.DUNGEON,
            LoadingScreenType.BLOOD_BRIAR,
            LoadingScreenType.BLOOD_BRIAR,
            
            // hh
            LoadingScreenType.DUNGEON,
            LoadingScreenType.HAVENHOLME,
            LoadingScreenType.HAVENHOLME,

            // vm
            LoadingScreenType.DUNGEON,
            LoadingScreenType.VALKAS,
            LoadingScreenType.VALKAS,

            // misc
            LoadingScreenType.FRONTEND,
            LoadingScreenType.FRONTEND,
            LoadingScreenType.AIR_HUB,
            
            // extra
            LoadingScreenType.BOSS,
            LoadingScreenType.BOSS,
            LoadingScreenType.BOSS,
            LoadingScreenType.FRONTEND,
            LoadingScreenType.FRONTEND,
            
            // sideislands
            LoadingScreenType.SIDEQUEST_ISLAND,
            LoadingScreenType.SIDEQUEST_ISLAND,
            LoadingScreenType.SIDEQUEST_ISLAND,
            LoadingScreenType.SIDEQUEST_ISLAND,
            LoadingScreenType.SIDEQUEST_ISLAND,
            LoadingScreenType.SIDEQUEST_ISLAND,
            
            LoadingScreenType.VANAHEIM
        };
                                                                                                                              
        /// <summary>
        /// Game state by scene index; dungeons and boss scenes use ExplorationDungeon, the hub uses
        /// Flying, intro and front end their own states, and the rest Exploration.
        /// </summary>
        private static List<GameState> m_sceneGameStates = new List<GameState>()
        {
            // bb
            GameState.ExplorationDungeon,
            GameState.Exploration,
            GameState.Exploration,
            
            // hh
            GameState.ExplorationDungeon,
            GameState.Exploration,
            GameState.Exploration,
            
            // vm
            GameState.ExplorationDungeon,
            GameState.Exploration,
            GameState.Exploration,
            
            // misc
            GameState.Intro,
            GameState.Frontend,
            GameState.Flying,
            
            // boss
            GameState.ExplorationDungeon,
            GameState.ExplorationDungeon,
            GameState.ExplorationDungeon,

            // test
            GameState.Exploration,
            GameState.Exploration,

            // sideislands
            GameState.Exploration,
            GameState.Exploration,
            GameState.Exploration,
            GameState.Exploration,
            GameState.Exploration,
            GameState.Exploration,
            
            //vanaheim
            GameState.Exploration
        };
        
        /// <summary>
        /// Scene returned by GetAirHubSceneSpawner for each index: zones map to their region's
        /// dungeon or exploration scene, intro, front end, hub and test scenes to
        /// Havenholm_Exploration, and e.g. Havenholm_Boss (12) to Havenholm_Dungeon.
        /// </summary>
        private static List<Scene> m_sceneAirHubSpawns = new List<Scene>()
        {
            Scene.BloodBriar_Dungeon,
            Scene.BloodBriar_Exploration,
            Scene.BloodBriar_Exploration,

            Scene.Havenholm_Dungeon,
            Scene.Havenholm_Exploration,
            Scene.Havenholm_Exploration,

            Scene.ValkasMountain_Dungeon,
            Scene.ValkasMountain_Exploration,
            Scene.ValkasMountain_Exploration,

            Scene.Havenholm_Exploration,
            Scene.Havenholm_Exploration,
            Scene.Havenholm_Exploration,
            Scene.Havenholm_Dungeon,
            Scene.ValkasMountain_Dungeon,
            Scene.BloodBriar_Dungeon,
            Scene.Havenholm_Exploration,
            Scene.Havenholm_Exploration,
            Scene.Havenholme_SideIsland_1,
            Scene.Valkas_SideIsland_1,
            Scene.BloodBriar_SideIsland_1,
            Scene.Havenholme_SideIsland_2,
            Scene.Valkas_SideIsland_2,
            Scene.BloodBriar_SideIsland_2,
            Scene.Vanaheim
        };
        
        public void Initialise()
        {

        }
        
        /// <summary>
        /// blockSceneAutoLoading is passed on as userInterScene, so true routes the load through
        /// the intermediate Loading scene first.
        /// </summary>
        public IEnumerator LoadSceneFromSpawner(string sceneName, SceneLoader.SpawnPoint point, bool blockSceneAutoLoading = false, bool reinitializePlayerProgress = false)
        {
            yield return LoadSceneFromAB(sceneName, blockSceneAutoLoading, reinitializePlayerProgress);
        }

        /// <summary>
        /// Loads sceneName from the asset bundle of the same lower-cased name and notifies
        /// DragonGame at each stage; every wait is a per-frame poll, so a condition that never
        /// turns true stalls the load indefinitely.
        /// </summary>
        private IEnumerator LoadSceneFromAB(string sceneName, bool userInterScene = false, bool reinitializePlayerProgress = false)
        {
            // E.g. "HH_BossZone" gives bundle "hh_bosszone"; the scene is still requested by its
            // original-case name in LoadLevelAsync.
            string AssetBundleName = sceneName.ToLower();
            // Manifest setup must finish before any AssetBundleManager load call below.
            yield return AwakeAssetbundle();
            
            // An empty sceneName still triggers manifest setup, then ends the coroutine without
            // loading anything.
            if (AssetBundleName != String.Empty)
            {
                // An unknown name maps to (Scene)-1, so it counts as not going to the front end.
                bool isGoingToFrontEnd = GetSceneFromSceneName(sceneName) == Scene.Frontend;

                if (userInterScene)
                {
                    // The target bundle is referenced before the current scene is replaced by the
                    // Loading scene.
                    AssetBundleManager.AddReferencesToAssetBundle(AssetBundleName);
                    // Single-mode load by default, so the previous scene is unloaded once Loading
                    // activates.
                    AsyncOperation loadAsyncInter= SceneManager.LoadSceneAsync("Loading");

                    // With activation already allowed, this and the isDone loop below just wait
                    // until Loading is fully in place.
                    while (loadAsyncInter.progress < 0.9f)
                        yield return null;

                    loadAsyncInter.allowSceneActivation = true;

                    while (!loadAsyncInter.isDone)
                        yield return null;
                    
                    // Collects garbage after the previous scene is gone and before the target
                    // bundle loads.
                    System.GC.Collect();
                    
                    // Only a trip to the front end tears down the game UI; gameplay-to-gameplay
                    // loads keep it.
                    if (isGoingToFrontEnd && DragonGlobalAccessor.DragonGameUIManager != null)
                        DragonGlobalAccessor.DragonGameUIManager.DestroyGameUI();

                    if (reinitializePlayerProgress)
                    {
                        // A frame is yielded and memory collected again before progress and config
                        // are reloaded.
                        yield return null;
                        System.GC.Collect();

                        bool playerProgressInitialized = false;
                        // The callback flips the captured flag; the loop below blocks the load
                        // until it has been called.
                        DragonGlobalAccessor.DragonGame.InitAndLoadProgressAndConfig(() => { playerProgressInitialized = true; });

                        while (!playerProgressInitialized)
                            yield return null;

                    }
                    
                    // Unpausing happens after the optional reload, while still in the Loading
                    // scene.
                    if (DragonGlobalAccessor.DragonGame != null)
                        DragonGlobalAccessor.DragonGame.UnpauseNoMenu();
                }
                
                
                
                // userInterScene is forwarded here as well; a null request ends the coroutine
                // without notifying DragonGame.
                AssetBundleLoadOperation request = AssetBundleManager.LoadLevelAsync(AssetBundleName, sceneName, false, false, userInterScene);
                if (request == null)
                    yield break;

                yield return request;

                AsyncOperation loadAsync = request.GetAsyncOp();
                if (loadAsync == null)
                    yield break;

                // Waits for the level data to reach 0.9 so the controller check and
                // SceneLoadComplete run before the activation step below.
                while (loadAsync.progress < 0.9f)
                    yield return null;

                //try to restore any missing controllers
                if (!isGoingToFrontEnd)
                {
                    // Outside the front end the load stalls here, retrying the controller check
                    // each frame, until some controller is connected.
                    while (!GlobalAccessor.InputManager.IsAnyControllerConnected())
                    {
                        GlobalAccessor.InputManager.CheckIfThereIsAnyControllerForPlayer(string.Empty, false);
                        yield return null;
                    }
                }

                // tell the game that we're done loading and waiting on spawn
                if (DragonGlobalAccessor.DragonGame != null)
                    DragonGlobalAccessor.DragonGame.SceneLoadComplete(sceneName);

                // Activation is allowed only after SceneLoadComplete has been sent.
                loadAsync.allowSceneActivation = true;

                while (!loadAsync.isDone)
                    yield return null;
                
                // Stage order is fixed: SceneLoadComplete before activation,
                // SceneActivationComplete after isDone, then
                // SceneActivationCompleteAndPlayersReady once ArePlayersCreated reports true.
                DragonGlobalAccessor.DragonGame.SceneActivationComplete(sceneName);

                while (!DragonGlobalAccessor.DragonGame.ArePlayersCreated())
                    yield return null;

                DragonGlobalAccessor.DragonGame.SceneActivationCompleteAndPlayersReady(sceneName);

                // One more frame passes before the coroutine ends and the caller's yield resumes.
                yield return null;
            }
        }

        /// <summary>
        /// Runs the asset-bundle manager setup once: errors-only logging, a source URL chosen from
        /// Application.platform, and the manifest load.
        /// </summary>
        IEnumerator AwakeAssetbundle()
        {
            if (!m_isAssetBundleInitialized)
            {
                // we want just errors
                AssetBundleManager.logMode = AssetBundleManager.LogMode.JustErrors;

                // Get Asset Bundle ready
                AssetBundleManager.SetSourceAssetBundleURL(Application.platform);
                AssetBundleLoadManifestOperation AssetBundleManifestRequest = AssetBundleManager.Initialize();
                // A null manifest request is not awaited, yet the flag below is still set, so
                // setup is not retried.
                if (AssetBundleManifestRequest != null)
                    yield return AssetBundleManifestRequest;

                m_isAssetBundleInitialized = true;
            }
        }

        //-------------------------------------------------------------------
        // [GETTERS_SETTERS]
        //-------------------------------------------------------------------

        public static string GetSceneNameFromScene(Scene scene)
        {
            // Looks up the name by the scene's integer value, e.g. Vanaheim (23) gives
            // Vanaheim_v2; values at or past the list length give an empty string.
            if (m_sceneNames != null && (int)scene < m_sceneNames.Count)
                return m_sceneNames[(int)scene];
            
            return string.Empty;
        }
        
        public static string GetSceneLocalizationNameFromScene(Scene scene)
        {
            // The text ID at the scene's index goes through Localize with the Names table, e.g.
            // SkyHub (11) uses TID_NAME_AIR_HUB.
            if (m_sceneNamesLocalization != null && (int)scene < m_sceneNamesLocalization.Count)
                return m_sceneNamesLocalization[(int) scene].Localize(LocalizationType.Names);
            
            return string.Empty;
        }
        
        public static Scene GetSceneFromSceneName(string scene)
        {
            // Reverse of GetSceneNameFromScene by list position: "HH_BossZone" gives 12,
            // Havenholm_Boss; "BB_SafeZone" gives 2, which is no named member; an unknown name
            // gives -1.
            int index = m_sceneNames.IndexOf(scene);
            return (Scene)index;
        }
        
        public static LoadingScreenType GetLoadingScreenTypeFromScene(Scene scene)
        {
            // The bound is taken from m_sceneNames, which has the same length as
            // m_loadingSceneType; e.g. Havenholm_Boss (12) gives BOSS.
            if (m_sceneGameStates != null && (int) scene < m_sceneNames.Count)
                return m_loadingSceneType[(int) scene];
            
            // FRONTEND is the fallback for values past the end.
            return LoadingScreenType.FRONTEND;
        }

        public static GameState GetSceneGameState(Scene scene)
        {
            // E.g. SkyHub (11) gives Flying; values past the end give GameState.None.
            if (m_sceneGameStates != null && (int)scene < m_sceneNames.Count)
                return m_sceneGameStates[(int) scene];

            return GameState.None;
        }

        public static SpawnPoint GetSceneSpawnFromScene(Scene scene)
        {
            // E.g. BloodBriar_Boss (14) gives Boss; values past the end fall back to Main.
            if (m_sceneSpawnPoints != null && (int)scene < m_sceneSpawnPoints.Count)
                return m_sceneSpawnPoints[(int)scene];
            
            return SpawnPoint.Main;
        }

        public static Scene GetAirHubSceneSpawner(Scene scene)
        {
            // E.g. Havenholm_Boss (12) gives Havenholm_Dungeon; values past the end fall back to
            // Havenholm_Exploration.
            if (m_sceneAirHubSpawns != null && (int)scene < m_sceneAirHubSpawns.Count)
                return m_sceneAirHubSpawns[(int)scene];

            return Scene.Havenholm_Exploration;
        }

        public static bool IsSceneSideIsland(Scene scene)
        {
            // True for the six side-island members, indexes 17 to 22; Vanaheim and every other
            // scene give false.
            if (IsSceneHavenHolmeSideIslands(scene) || IsSceneValkasMountainSideIslands(scene) || IsSceneBloodBriarSideIslands(scene))
                return true;

            return false;
        }
        
        public static bool IsSceneHavenHolmeSideIslands(Scene scene)
        {
            if (scene == Scene.Havenholme_SideIsland_1 || scene == Scene.Havenholme_SideIsland_2)
                return true;

            return false;
        }

        public static bool IsSceneValkasMountainSideIslands(Scene scene)
        {
            if (scene == Scene.Valkas_SideIsland_1 || scene == Scene.Valkas_SideIsland_2)
                return true;

            return false;
        }

        public static bool IsSceneBloodBriarSideIslands(Scene scene)
        {
            if (scene == Scene.BloodBriar_SideIsland_1 || scene == Scene.BloodBriar_SideIsland_2)
                return true;

            return false;
        }
    }
}
