/*
 * Runs the game's top-level flow: it holds the current GameState, sends each frame's input to the
 * handler for that state, and runs the coroutines for scene loads, fast travel, take-off and
 * landing, and game-over restarts. A scene change happens in a fixed order. LoadScene sets Loading
 * and a pending state, then waits for the loading transition to idle. After the load,
 * SceneLoadComplete, SceneActivationComplete (which commits the pending state) and
 * SceneActivationCompleteAndPlayersReady complete it, and after FRAME_DELAY frames the transition
 * is finished and input is restored or a landing starts. Every wait loop shares the single
 * m_transitionReady flag. The human, dragon and sky players are registered or spawned here, and
 * most exploration methods use both land players without checking them.
 */
using Cinemachine;
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;


namespace Sellaren.Dragon 
{
    public class DragonGame : Game
    {
        /// <summary>
        /// Raised once at the start of LoadScene. Because m_gameState has already been set to
        /// Loading, oldGameState is always Loading there. A move from Exploration to the SkyHub
        /// passes (Loading, Flying, SkyHub).
        /// </summary>
        public delegate void OnGameSceneChangedHandler(GameState oldGameState, GameState gameState, SceneLoader.Scene scene);
        public event OnGameSceneChangedHandler OnGameSceneChangeRequested;
        /// <summary>
        /// Raised from SceneActivationComplete just before the pending state is committed, so
        /// listeners still see GameState as Loading.
        /// </summary>
        public event OnGameSceneChangedHandler OnGameSceneChanged;

        public delegate void OnSceneLoadedHandler();
        /// <summary>
        /// Raised at the end of SceneLoadComplete, after any player set that is not needed in the
        /// destination state has been destroyed.
        /// </summary>
        public event OnSceneLoadedHandler OnSceneLoadedComplete;

        public delegate void OnSceneTransitionCompleteHandler();
        /// <summary>
        /// Raised when the loading transition reports finished. It fires before input is re-enabled
        /// or the landing sequence starts.
        /// </summary>
        public event OnSceneTransitionCompleteHandler OnSceneTransitionComplete;

        public delegate void OnPlayerProgressLoadCompleteHandler();
        /// <summary>
        /// Raised after DoneLoadingProgress, ReloadPlayerProgress and SetCurrentSaveSlot. In each
        /// case it fires after playerProgress has been reassigned and after any onComplete
        /// callback.
        /// </summary>
        public event OnPlayerProgressLoadCompleteHandler OnPlayerProgressLoadComplete;

        /// <summary>
        /// Raised by OpenMap and CloseMap. The bool is true when the map is being swapped with the
        /// pause menu by a coroutine, and false for a plain open or close.
        /// </summary>
        public event GamePauseHandler OnGamePausedMap;
        public event GamePauseHandler OnGameResumedMap;
        
        public delegate void OnAnyPlayerRevivedHandler();
        public event OnAnyPlayerRevivedHandler OnAnyPlayerRevived;
        
        public delegate void OnExplorationPlayersSpawnedHandler();
        public event OnExplorationPlayersSpawnedHandler OnExplorationPlayersSpawned;

        public delegate void OnGameSceneChangedLoadingScreenIdleHandler();
        /// <summary>
        /// Raised from LoadTransitionReady whenever a transition that it waits on goes idle. This
        /// covers scene loads and going to the frontend, and also the credits fade.
        /// </summary>
        public event OnGameSceneChangedLoadingScreenIdleHandler OnGameSceneChangedLoadingScreenIdle;

        /// <summary>
        /// Invoked only by UpdateCombatState, on a change between Neutral and InCombat.
        /// </summary>
        public System.Action OnCombatStart;
        public System.Action OnCombatEnd;

        /// <summary>
        /// Invoked by HidePatch and ShowPatch even when there is no dragon player to hide or show.
        /// </summary>
        public System.Action OnPatchHide;
        public System.Action OnPatchShow;

        [SerializeField]
        private GameState m_gameState = GameState.Intro;
        public GameState GameState { get { return m_gameState; } }

        /// <summary>
        /// The state that SceneActivationComplete will commit. It is written when a load begins and
        /// read by SceneLoadComplete to decide which player set to destroy.
        /// </summary>
        private GameState m_gameStateForNextScene;
        public GameState GameStateNextScene { get { return m_gameStateForNextScene; } }

        public SceneLoader.SpawnPoint SpawnPoint { get { return m_destinationSpawnPoint; } }

        public ExplorationCharacterType CurrentExplorationCharacterType { get { return m_currentExplorationPlayer; } }

        /// <summary>
        /// True only in the Flying state, so it is already false while a flight scene is still
        /// loading.
        /// </summary>
        public bool IsInFlightState()
        {
            return m_gameState == GameState.Flying;
        }

        public bool IsInExplorationState()
        {
            return m_gameState == GameState.Exploration || m_gameState == GameState.ExplorationDungeon;
        }

        public bool IsInCreditsState()
        {
            return m_gameState == GameState.Credits;
        }

        /// <summary>
        /// In exploration, if either land player is missing, RegionManager is asked to create them
        /// and the check is run again. In Flying, the result is true only when the sky player
        /// exists and the dock manager exists, and then the dock manager is initialized again on
        /// every call. In any other state, such as Frontend, the result is true.
        /// </summary>
        public bool ArePlayersCreated()
        {
            if (IsInExplorationState())
            {
                bool playersCreated = m_humanPlayer != null && m_dragonPlayer != null;
                if (!playersCreated && RegionManager.Instanced)
                {
                    RegionManager.Instance.InitializePlayersAndManager();
                    playersCreated = m_humanPlayer != null && m_dragonPlayer != null;
                }
                return playersCreated;
            }

            if (m_gameState == GameState.Flying)
            {
                bool skyPlayerCreated = m_skyDragonPlayer != null;
                // The else branch also covers a sky player that exists while the dock manager does
                // not. That case returns false even though the player is present.
                if (skyPlayerCreated && Singleton<DragonAerialDockManager>.HasInstance)
                {
                    Singleton<DragonAerialDockManager>.Instance.InitializePlayersAndManager();
                }
                else
                {
                    skyPlayerCreated = false;
                }
                return skyPlayerCreated;
            }

            return true;
        }

        /// <summary>
        /// Reads the dragon object's activeSelf, so HidePatch makes this false. It is also false
        /// when no dragon player exists.
        /// </summary>
        public bool IsPatchActive
        {
            get
            {
                if (m_dragonPlayer != null && m_dragonPlayer.gameObject != null)
                {
                    return m_dragonPlayer.gameObject.activeSelf;
                }
                return false;
            }
        }

        [SerializeField]
        private GameObject m_humanPlayerPrefab;

        [SerializeField]
        private GameObject m_babyDragonPlayerPrefab;

        [SerializeField]
        private GameObject m_broadWingDragonPlayerPrefab;
        
        [SerializeField]
        private GameObject m_titanWingDragonPlayerPrefab;

        [SerializeField]
        private GameObject m_landingAndTakeOffPrefab;

        [SerializeField]
        private ElementInteractionMatrix m_projectileTrackInteractionMatrix;
        public ElementInteractionMatrix ProjectileTrackInteractionMatrix { get { return m_projectileTrackInteractionMatrix; } }
        [SerializeField]
        private ElementInteractionMatrix m_projectileBlockInteractionMatrix;
        public ElementInteractionMatrix ProjectileBlockInteractionMatrix { get { return m_projectileBlockInteractionMatrix; } }
        [SerializeField]
        private ElementInteractionMatrix m_blockTrackInteractionMatrix;
        public ElementInteractionMatrix BlockTrackInteractionMatrix { get { return m_blockTrackInteractionMatrix; } }
        [SerializeField]
        private BanterLibrary m_banterLibrary;

        private BanterSystem m_banterSystem;        
        public BanterSystem BanterSystem { get { return m_banterSystem; } }

        private DragonInputManager m_dragonInput;

        private Player m_humanPlayer;
  
        private Player m_dragonPlayer;

        private SkyPlayer m_skyDragonPlayer;

        /// <summary>
        /// Indexed by the integer value of each display's CharacterType. The array has two slots,
        /// so that cast must give 0 or 1. InitializeHeartDisplays expects both slots to be filled.
        /// </summary>
        private PlayerHeartsDisplay[] m_playerHeartsDisplays = new PlayerHeartsDisplay[2];

        private DragonLandingAndTakeOffManager m_landingTakeOffManager;

        private ExplorationCharacterType m_currentExplorationPlayer;

        public System.Action<ExplorationCharacterType> OnSwitchPlayer;

        /// <summary>
        /// Created with the component and then initialized in Awake. The same loader performs every
        /// scene load and the frontend load.
        /// </summary>
        private SceneLoader m_sceneLoader = new SceneLoader();
        private SceneLoader.SpawnPoint m_destinationSpawnPoint;
        
        /// <summary>
        /// A region link whose trigger EnablePreviousRegionTransitionEvent turns back on later. It
        /// holds at most one link at a time.
        /// </summary>
        private TriggerRegionLinkEvent m_currentRegionLinkEvent;
        
        /// <summary>
        /// The shared wait flag. It is cleared before each transition or menu wait, and set by
        /// LoadTransitionReady, DoTransitionForFastTravel or OnRetryFromGameOverMenu. Any one of
        /// these releases whichever wait loop is currently spinning.
        /// </summary>
        private bool m_transitionReady = false;
        [SerializeField]
        private LayerMask m_groundLayerMask;
        public LayerMask GroundLayerMask { get { return m_groundLayerMask; } }

        private CombatState m_currentCombatState;
        public CombatState CurrentCombatState
        {
            get { return m_currentCombatState; }
            set { m_currentCombatState = value; }
        }

        [SerializeField]
        private float m_attackNoiseTime = 1.0f;

        [SerializeField]
        private AnimationCurve m_attackSlowdownCurve;
        /// <summary>
        /// The slowdown length, equal to the time of the curve's last key. With an empty curve it
        /// stays 0, so a started slowdown ends on the next exploration update.
        /// </summary>
        private float m_attackSlowdownTime = 0f;
        /// <summary>
        /// A value of -1 means no slowdown is running. From 0 upward it counts unscaled seconds
        /// until it reaches m_attackSlowdownTime.
        /// </summary>
        private float m_attackSlowdownTimer = 0f;
        [SerializeField]
        private NoiseSettings m_playerAttackCameraNoise = null;
        /// <summary>
        /// Works like the slowdown timer: -1 means inactive, and from 0 it counts unscaled seconds
        /// up to m_attackNoiseTime.
        /// </summary>
        private float m_attackNoiseTimer = 0f;

        public DragonPauseMenu m_pauseManager;

        [SerializeField]
        private ItemLibrary m_itemLibrary;
        public ItemLibrary ItemLibrary { get { return m_itemLibrary; } }

        [SerializeField]
        private ChestsLibrary m_chestLibrary;
        public ChestsLibrary ChestsLibrary { get { return m_chestLibrary; } }

        private AirstrikeManager m_airStrikeManager;

        [SerializeField]
        [Tooltip("1 heart is 4 hitpoints")]
        private int m_reviveHealth = 4;

        public int ReviveHealth { get { return m_reviveHealth; } }
        
        [SerializeField]
        private float m_playerDeathTimeScale = 0.5f;

        /// <summary>
        /// A zero-time cut blend. It snaps the camera to the death view and back without
        /// interpolating.
        /// </summary>
        private CinemachineBlendDefinition m_playerDeathCutBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.Cut, 0);
        private SetCameraZoomDistance m_playerDeathZoom;

        public System.Action OnGameOverStart;
        public System.Action OnGameOverRetry;

        private StatusEffectLibrary m_statusEffectLibrary;

        [SerializeField]
        private AudioMixerSnapshot m_loadingAudioSnapshot;

        [SerializeField]
        private float m_loadingAudioSnapshotPushTransTime;
        [SerializeField]
        private float m_loadingAudioSnapshotPopTransTime;

        [SerializeField]
        private AudioMixerSnapshot m_deathAudioSnapshot;

        [SerializeField]
        private float m_deathAudioSnapshotPushTransTime;
        [SerializeField]
        private float m_deathAudioSnapshotPopTransTime;

        [SerializeField]
        private MusicEventTrigger m_deathMusicTrigger;

        private TransitionProfile m_transitionLoading;
        
        [NonSerialized]
        public PlayerProgressManager playerProgressManager;
        [NonSerialized]
        public PlayerProgress playerProgress;

        /// <summary>
        /// Set by FastTravelLanding and LandFromSkyHub. While it is set, scene completion runs the
        /// pre-landing and landing steps instead of simply re-enabling input. It is cleared once
        /// the landing has been started.
        /// </summary>
        private bool m_isLandingRequired;

        /// <summary>
        /// -1 means no anchor has been assigned. This class only stores the value.
        /// </summary>
        private int m_startAnchorID = -1;

        public int StartAnchorID {
            get {
                return m_startAnchorID;
            }
            internal set {
                m_startAnchorID = value;
            }
        }

        public string CopyrightText = string.Empty;

        [SerializeField]
        private PopUpDialogData m_takeOffDungeonPopupData;

        [SerializeField]
        private PopUpDialogData m_takeOffBossPopupData;

        [NonSerialized]
        public AchievementManager m_AchievementManager;

        private bool m_hasFocus = true;
        
        /// <summary>
        /// The number of end-of-frame waits between the scene being ready and the loading
        /// transition being finished.
        /// </summary>
        private const int FRAME_DELAY = 10;

        /// <summary>
        /// Non-null while a coroutine is swapping the map and the pause menu. HandlePause and
        /// HandleMap ignore input until the coroutine clears it.
        /// </summary>
        private Coroutine m_changingPauseMenu;
        /// <summary>
        /// Ensures that at most one DelayedEnableControllerMaps coroutine waits for input to become
        /// ready.
        /// </summary>
        private Coroutine m_enableControllerEnumerator;

        /// <summary>
        /// Updated when a load starts, so during loading it already names the destination.
        /// IsInBossScene and the HUD objective setup read it.
        /// </summary>
        private SceneLoader.Scene m_currentScene = SceneLoader.Scene.Intro;

        public bool showGUI = true;

        /// <summary>
        /// Creates the save and config managers with the storage and dialog managers that
        /// base.Awake leaves ready, builds the banter system, and caches optional sibling
        /// components that may be null. It also disarms the combat effect timers.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            Localization.InitializeLocalization();
            m_version = Application.version;
            playerProgressManager = new PlayerProgressManager(m_storageManager, true, m_systemDialogManager, null);
            playerConfig = new PlayerConfig(m_storageManager, true, m_systemDialogManager);
            m_sceneLoader.Initialise();
            m_banterSystem = new BanterSystem(m_banterLibrary);
            m_airStrikeManager = this.GetComponent<AirstrikeManager>();
            m_statusEffectLibrary = this.GetComponent<StatusEffectLibrary>();
            m_playerDeathZoom = this.GetComponent<SetCameraZoomDistance>();
            m_isLandingRequired = false;

            // Derives the slowdown duration from the last curve key. For example, a curve ending
            // at 0.5 gives a 0.5 second slowdown.
            if(m_attackSlowdownCurve.keys.Length > 0)
            {
                m_attackSlowdownTime = m_attackSlowdownCurve.keys[m_attackSlowdownCurve.keys.Length - 1].time;
            }

            // Starting both timers at -1 keeps UpdateCombatEffects from touching the time scale or
            // camera noise until an attack arms them.
            m_attackSlowdownTimer = -1.0f;
            m_attackNoiseTimer = -1.0f;
            CurrentCombatState = CombatState.Neutral;
            m_AchievementManager = new AchievementManager();

            Debug.Log("version " + m_version );
        }

        /// <summary>
        /// Takes the shared input manager and initializes it if present. It then starts platform
        /// setup with no completion callback and caches the "Loading" profile that every scene load
        /// and GoToFrontend uses.
        /// </summary>
        protected override void Start()
        {
            m_dragonInput = DragonGlobalAccessor.DragonInputManager;
            if (m_dragonInput == null)
            {
                Debug.LogError("NO INPUT IN DRAGON GAME!!!");
            }
            else
            {
                m_dragonInput.Init();
            }

            InitializePlatform(null);

            m_transitionLoading = TransitionLibrary.GetProfileFromIdentifier("Loading");
        }

        /// <summary>
        /// Runs platform setup once. The callback always initializes achievements and sets the
        /// flag, even when the result is not Success, which only logs a warning. A second call only
        /// logs an error and never invokes onComplete.
        /// </summary>
        private void InitializePlatform(System.Action onComplete)
        {
            if (!m_hasInitializedPlatform)
            {
                m_platformManager.Init(delegate (PlatformManager.Result result)
                {
                    if (result != PlatformManager.Result.Success)
                    {
                        Debug.LogWarning("Platform initialization failed.");
                    }
                    m_AchievementManager.Initialize();
                    m_hasInitializedPlatform = true;
                    if (onComplete != null)
                        onComplete.Invoke();
                });
            }
            else
            {
                Debug.LogError("Tried to initialize Users and storage more than once!!");
            }
        }

        public void InitStorage()
        {
            playerConfig.InitStorage();
            playerProgressManager.InitStorage();
        }

        /// <summary>
        /// Chains writes in order: initialize storage, save the config, save every progress slot,
        /// then publish through DoneLoadingProgress. The results of both saves are ignored, so
        /// onComplete runs whatever they report.
        /// </summary>
        private void SaveAllInitialFiles(System.Action onComplete)
        {
            InitStorage();
            playerConfig.Save((result) =>
            {
                playerProgressManager.SaveAll((resultManager) =>
                {
                    DoneLoadingProgress(onComplete);
                });
            });
        }

        /// <summary>
        /// Binds both managers to the current user before loading. A config result other than
        /// Loaded, including LoadNotFound, skips reading progress and writes fresh initial files. A
        /// loaded config leads on to loading every progress slot.
        /// </summary>
        public void InitAndLoadProgressAndConfig(System.Action onComplete)
        {
            playerProgressManager.InitManager(m_userManager.currentUser);
            playerConfig.Init(m_userManager.currentUser);

            playerConfig.Load((resultConfig) =>
            {
                if (resultConfig.type != StorageResult.Type.Loaded)
                {
                    if (resultConfig.type == StorageResult.Type.LoadNotFound)
                        Debug.LogWarning("DragonGame.InitAndLoadProgressAndConfig PlayerConfig LoadNotFound with result: " + resultConfig.type + " " + resultConfig.info);
                    else
                        Debug.LogWarning("DragonGame.InitAndLoadProgressAndConfig PlayerConfig load failed with result: " + resultConfig.type + " " + resultConfig.info);
                    // In this branch progress is never read from storage. The initial files are
                    // saved and published instead.
                    SaveAllInitialFiles(onComplete);
                }
                else
                {                    
                    playerProgressManager.LoadAllSlots((resultProgress) =>                    
                    {
                        // These warnings are for logging only; the branching below runs whatever
                        // they print.
                        if (resultProgress.type != StorageResult.Type.Loaded && resultProgress.type != StorageResult.Type.LoadNotFound)
                        {
                            if (resultConfig.type == StorageResult.Type.LoadNotFound)
                                Debug.LogWarning("DragonGame.InitAndLoadProgressAndConfig PlayerProgressManager LoadNotFound with result: " + resultConfig.type + " " + resultConfig.info);
                            else
                                Debug.LogWarning("DragonGame.InitAndLoadProgressAndConfig PlayerProgressManager load failed with result: " + resultConfig.type + " " + resultConfig.info);
                        }

                        // First-time setup is rewritten when progress loaded successfully, was
                        // reset after a LoadError, or config was missing, and the manager reports a
                        // first run; any other result except LoadError falls through to finishing
                        // the load.
                        if ((resultProgress.type == StorageResult.Type.Loaded || resultProgress.type == StorageResult.Type.LoadError || resultConfig.type == StorageResult.Type.LoadNotFound ) && playerProgressManager.isFirstTime)
                        {
                            // For example, with the config loaded, progress Loaded and isFirstTime
                            // true, the initial files are rewritten. With progress LoadNotFound,
                            // the flow goes to the next branch whatever isFirstTime is.
                            SaveAllInitialFiles(onComplete);
                        }
                        else if (resultProgress.type != StorageResult.Type.LoadError)
                        {
                            DoneLoadingProgress(onComplete);
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Publishes the loaded data in a fixed order: take the current progress, register the save
        /// hook, refresh its buffers, run onComplete, raise the load event, and finally tell the
        /// config it has loaded.
        /// </summary>
        private void DoneLoadingProgress(System.Action onComplete)
        {
            playerProgress = playerProgressManager.GetCurrentPlayerProgress();

            // The handler is removed before it is added, so calling this more than once leaves
            // only one registration.
            playerProgressManager.OnBeforeSave -= HandleOnPlayerProgressBeforeSave;
            playerProgressManager.OnBeforeSave += HandleOnPlayerProgressBeforeSave;

            playerProgress.RefreshBuffers();

            if (onComplete != null)
                onComplete.Invoke();         

            if (OnPlayerProgressLoadComplete != null)
                OnPlayerProgressLoadComplete();

            playerConfig.OnConfigLoaded();
        }

        /// <summary>
        /// Reloads only the slot currently selected. A slot of -1 logs an error, and in that case
        /// onComplete and the load event never fire.
        /// </summary>
        public void ReloadPlayerProgress(System.Action onComplete)
        {
            int currentSlot = playerProgressManager.GetCurrentPlayerSlot();
            
            if(currentSlot != -1)
            {
                playerProgressManager.LoadSlot(currentSlot, (resultProgress) =>
                {
                    playerProgress = playerProgressManager.GetCurrentPlayerProgress();

                    playerProgressManager.OnBeforeSave += HandleOnPlayerProgressBeforeSave;
                    
                    // A failed load only warns. playerProgress has already been taken from the
                    // manager, and the callbacks below still run.
                    if (resultProgress.type != StorageResult.Type.Loaded && resultProgress.type != StorageResult.Type.LoadNotFound)
                    {
                        Debug.LogWarning("DragonGame.ReloadPlayerProgress PlayerProgress load failed with result: " + resultProgress.type + " " + resultProgress.info);
                    }
                        
                    if (onComplete != null)
                        onComplete.Invoke();
                        
                    if (OnPlayerProgressLoadComplete != null)
                        OnPlayerProgressLoadComplete();                    
                });
            }
            else
            {
                Debug.LogError("DragonGame.ReloadPlayerProgress bad current slot!");
            }
        }
        
        /// <summary>
        /// Switches slot using data the manager already holds. Nothing is read from storage here.
        /// </summary>
        public void SetCurrentSaveSlot(int currentSlot)
        {
            playerProgressManager.SelectSlot(currentSlot);
            playerProgress = playerProgressManager.GetCurrentPlayerProgress();

            if (OnPlayerProgressLoadComplete != null)
                OnPlayerProgressLoadComplete();
        }

        /// <summary>
        /// Runs the platform update every frame, then the handler for the current state. Credits
        /// and None have no handler, and the Intro, Loading and Frontend handlers do nothing.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            //Platform Update
            m_platformManager.Update();

            switch (m_gameState)
            {
                case GameState.Intro:
                    UpdateIntro();
                    break;
                case GameState.Loading:
                    UpdateLoading();
                    break;
                case GameState.Frontend:
                    UpdateFrontend();
                    break;
                case GameState.Flying:
                    UpdateFlying();
                    break;
                case GameState.Exploration:
                case GameState.ExplorationDungeon:
                    UpdateExploration();
                    break;
            }

            //Airstrike updates too much to worry about pausing it atm
            if (m_airStrikeManager != null)
                m_airStrikeManager.UpdateInternal(Time.deltaTime);
        }

        private void UpdateIntro()
        {

        }

        private void UpdateLoading()
        {

        }

        private void UpdateFrontend()
        {

        }

        /// <summary>
        /// The pause input only switches between the sky HUD and the pause menu. It is ignored
        /// while a map is on top or while dialogue runs on the HUD. Because of the else-if, a pause
        /// press wins over a map press in the same frame.
        /// </summary>
        private void UpdateFlying()
        {
            if (m_dragonInput.pauseWasPressed)
            {
                if (Singleton<MenuManager>.Instance.IsMenuStackTopAMap())
                    return;

                DragonGlobalAccessor.DragonInputManager.CancelAllHoldButtons();

                if (Singleton<MenuManager>.Instance.IsMenuStackTop(typeof(SkyHubHUDManager)) && !Singleton<DialogueExecutor>.Instance.Executing)
                {
                    PauseGame(false);
                }
                else if (Singleton<MenuManager>.Instance.IsMenuStackTop(typeof(DragonPauseMenu)))
                {
                    UnpauseGame(false);
                }
            }
            else if(m_dragonInput.mapMenuWasPressed && IsMapAvailable())
            {
                DragonGlobalAccessor.DragonInputManager.CancelAllHoldButtons();
                // Toggles the map: it opens when no map is on top of the menu stack and closes
                // when one is.
                if(!Singleton<MenuManager>.Instance.IsMenuStackTopAMap())
                {
                    m_skyDragonPlayer.ShowMap(true);
                }
                else
                {
                    m_skyDragonPlayer.ShowMap(false);
                }
            }
        }

        /// <summary>
        /// Does nothing while the loot indicator is waiting for input. Pause and map input are
        /// handled only while input is enabled and neither player is leaving the region. Combat
        /// effects stop advancing while the game is paused.
        /// </summary>
        private void UpdateExploration()
        {
            if (Singleton<LootPickupIndicatorManager>.Instance.YieldingForInput)
                return;

            if (m_dragonInput.canSwitchPlayer && m_dragonInput.switchPlayerWasPressed)
            {
                // A switch press always asks for the other character. SwitchPlayer may still
                // refuse the request.
                ExplorationCharacterType newPlayer = m_currentExplorationPlayer == ExplorationCharacterType.Human ? ExplorationCharacterType.Dragon : ExplorationCharacterType.Human;
                SwitchPlayer(newPlayer);
            }

            if (m_dragonInput.inputEnabled && ! ArePlayersMovingToNewRegion())
            {
                HandlePause();
                HandleMap();
            }

            if (!IsPaused)
            {
                UpdateCombatEffects();
                UpdateCombatState();
            }
        }

        ///<summary>
        /// Tells us if we can open the map on the current scene and player
        /// Lore decission if the dragon has 0 - None, 1 - Human, 2 - music box, 3 - banner, 4 - patch, 5 - first flight...
        /// </summary>
        public bool IsMapAvailable()
        {
            // Exploration maps are unavailable in boss scenes and need at least the Tutorial
            // objective. Flight maps need HavenholmeCampsiteFirstReturn. Both checks compare
            // ObjectiveCompleted values by their enum order, and every other state returns false.
            if (IsInExplorationState())
            {
                if (IsInBossScene())
                    return false;
                else
                    return DragonGlobalAccessor.PlayerProgress.GetLastObjectiveCompleted() >= PlayerProgress.ObjectiveCompleted.Tutorial;
            }
            else if (IsInFlightState())
            {
                return DragonGlobalAccessor.PlayerProgress.GetLastObjectiveCompleted() >= PlayerProgress.ObjectiveCompleted.HavenholmeCampsiteFirstReturn;
            }

            return false;
        }

        public bool IsInBossScene()
        {
            // Uses m_currentScene, so this is already true while a boss scene is loading.
            return ( m_currentScene == SceneLoader.Scene.BloodBriar_Boss || m_currentScene == SceneLoader.Scene.ValkasMountain_Boss || m_currentScene == SceneLoader.Scene.Havenholm_Boss);
        }

        public bool IsInBloodBriarBossScene()
        {
            return m_currentScene == SceneLoader.Scene.BloodBriar_Boss;
        }

        /// <summary>
        /// Pauses on a pause press, or automatically when the window loses focus while the game is
        /// unpaused. Unpausing needs a real press with the pause menu on top, so losing focus never
        /// unpauses.
        /// </summary>
        private void HandlePause()
        {
            if (m_changingPauseMenu != null)
                return;

            if (m_dragonInput.pauseWasPressed || (!IsPaused && !m_hasFocus))
            {
                // Couldn't switch to TeleportToCheckpointConfirmMenu because HUD_AirstrikeMenu takes over input
                if (Singleton<MenuManager>.Instance.CurrentMenu.GetType() == typeof(HUD_AirstrikeMenu))
                {
                    return;
                }

                // With a map open and no dialogue running, a pause press replaces the map with the
                // pause menu through a coroutine rather than doing both in one frame.
                if (!Singleton<DialogueExecutor>.Instance.Executing && Singleton<MenuManager>.Instance.IsMenuStackTopAMap())
                {
                    //Switch from map to pause menu
                    m_changingPauseMenu = StartCoroutine(CloseMapAndOpenPauseMenu());
                }
                else
                {
                    m_dragonInput.CancelAllHoldButtons();

                    if (CanPauseGame() && !IsPaused)
                        PauseGame(false);
                    else if (m_dragonInput.pauseWasPressed && Singleton<MenuManager>.Instance.IsMenuStackTop(typeof(DragonPauseMenu)))
                        UnpauseGame(false);
                }
            }
        }

        /// <summary>
        /// Mirrors HandlePause for the map input. When the game is paused by a non-map menu, the
        /// map press swaps the pause menu for the map. Otherwise it opens the map from the HUD or
        /// closes a map that is on top.
        /// </summary>
        private void HandleMap()
        {
            if (m_changingPauseMenu != null)
                return;

            if (m_dragonInput.mapMenuWasPressed && IsMapAvailable())
            {
                // Couldn't switch to TeleportToCheckpointConfirmMenu because HUD_AirstrikeMenu takes over input
                if (Singleton<MenuManager>.Instance.CurrentMenu.GetType() == typeof(HUD_AirstrikeMenu))
                {
                    return;
                }

                if (!Singleton<DialogueExecutor>.Instance.Executing && IsPaused && !Singleton<MenuManager>.Instance.IsMenuStackTopAMap())
                {
                    //Switch from pause to ap menu
                    m_changingPauseMenu = StartCoroutine(ClosePauseAndOpenMap());
                }
                else
                {
                    DragonGlobalAccessor.DragonInputManager.CancelAllHoldButtons();

                    if (CanPauseGame())
                        OpenMap();
                    else if (Singleton<MenuManager>.Instance.IsMenuStackTopAMap())
                        CloseMap();
                }
            }
        }

        /// <summary>
        /// Unpauses, then polls every frame until the HUD is on top with no dialogue before opening
        /// the map. If that never happens, the coroutine never clears m_changingPauseMenu, and
        /// pause and map input stay ignored.
        /// </summary>
        IEnumerator ClosePauseAndOpenMap()
        {
            UnpauseGame(true);
            while (!CanPauseGame())
                yield return null;
            OpenMap(true);
            m_changingPauseMenu = null;
        }

        /// <summary>
        /// The same swap in the other direction. It closes the map, waits until the game can pause,
        /// then opens the pause menu.
        /// </summary>
        IEnumerator CloseMapAndOpenPauseMenu()
        {            
            CloseMap(true);
            while (!CanPauseGame())
                yield return null;
            PauseGame(false);
            m_changingPauseMenu = null;
        }

        /// <summary>
        /// Pausing needs the exploration HUD on top of the menu stack and no dialogue running.
        /// </summary>
        private bool CanPauseGame()
        {
            return Singleton<MenuManager>.Instance.IsMenuStackTop(typeof(HUDManager)) && !Singleton<DialogueExecutor>.Instance.Executing;
        }

        /// <summary>
        /// The game pauses only if RegionManager reports that it showed the map. Otherwise nothing
        /// pauses and no event is raised.
        /// </summary>
        public void OpenMap(bool changingPauseMenu = false)
        {
            if(RegionManager.Instance.ShowMap())
            {
                BasePause();

                if (OnGamePausedMap != null)
                    OnGamePausedMap(changingPauseMenu);
            }
        }
        
        /// <summary>
        /// Always unpauses and raises the event, even if no map was open. FastTravel relies on this
        /// to leave the map before take-off.
        /// </summary>
        public void CloseMap(bool changingPauseMenu = false)
        {
            BaseUnpause();

            if (OnGameResumedMap != null)
                OnGameResumedMap(changingPauseMenu);
        }

        private void OnApplicationFocus(bool hasFocus )
        {
            m_hasFocus = hasFocus;
        }
        
        /// <summary>
        /// Counts a missing player, or one without AI movement, as not moving. Either player
        /// leaving the region is enough to return true.
        /// </summary>
        private bool ArePlayersMovingToNewRegion()
        {
            bool humanMoving = false;
            if(m_humanPlayer != null && m_humanPlayer.AIMovement != null)
            {
                humanMoving = m_humanPlayer.AIMovement.CurrentState == AIMovement.State.LeavingRegion;
            }

            bool dragonMoving = false;
            if(m_dragonPlayer != null && m_dragonPlayer.AIMovement != null)
            {
                dragonMoving = m_dragonPlayer.AIMovement.CurrentState == AIMovement.State.LeavingRegion;
            }

            return humanMoving || dragonMoving;
        }

        /// <summary>
        /// Works out one combat state for the pair. It is Neutral when both are knocked out (a
        /// Baby-stage dragon counts as knocked out) or either one is in dialogue. Otherwise it is
        /// the greater of the two values by enum order. Only Neutral-to-InCombat and
        /// InCombat-to-Neutral changes update CurrentCombatState and fire events. Any other
        /// combination leaves it unchanged.
        /// </summary>
        private void UpdateCombatState()
        {
            if (GetCurrentExplorationPlayer() == null)
                return;

            CombatState currentCombatState = GetCurrentExplorationPlayer().CombatState;
            CombatState nonCombatState = GetNonCurrentExplorationPlayer().CombatState;

            bool inDialog = GetCurrentExplorationPlayer().AIState == AIStateMachineBody.AIState.Dialog || GetNonCurrentExplorationPlayer().AIState == AIStateMachineBody.AIState.Dialog;

            bool bothPlayersKnockedOut = m_humanPlayer.IsKnockedOut && (m_dragonPlayer.IsKnockedOut || DragonGlobalAccessor.PlayerProgress.GetCurrentDragonStage() == DragonStage.Baby);
            if (bothPlayersKnockedOut)
            {
                currentCombatState = CombatState.Neutral;
            }
            else if(inDialog)
            {
                currentCombatState = CombatState.Neutral;
            }
            else if(nonCombatState > currentCombatState)
            {
                currentCombatState = nonCombatState;
            }

            if(CurrentCombatState == CombatState.InCombat)
            {
                if(currentCombatState == CombatState.Neutral)                
                {
                    CurrentCombatState = currentCombatState;

                    if(OnCombatEnd != null)
                    {
                        OnCombatEnd();
                    }
                }
            }
            else if(CurrentCombatState == CombatState.Neutral)
            {
                if(currentCombatState == CombatState.InCombat)
                {
                    CurrentCombatState = currentCombatState;

                    if(OnCombatStart != null)
                    {
                        OnCombatStart();
                    }
                }
            }
        }

        /// <summary>
        /// Advances both attack effects in unscaled time, so the slowdown does not stretch its own
        /// duration. For example, with a 0.5 second curve and 0.016 second frames, TimeScale
        /// follows the curve for about 32 frames. After that EndSlowdown restores it to 1 and
        /// disarms the timer.
        /// </summary>
        private void UpdateCombatEffects()
        {
            if(m_attackSlowdownTimer >= 0.0f && m_attackSlowdownTimer < m_attackSlowdownTime)
            {
                m_attackSlowdownTimer += Time.unscaledDeltaTime;

                Singleton<TimeScaleController>.Instance.TimeScale = m_attackSlowdownCurve.Evaluate(m_attackSlowdownTimer);
            }

            // An inactive timer is -1, which is below any duration of zero or more, so this only
            // fires once a started slowdown has run out.
            if(m_attackSlowdownTimer >= m_attackSlowdownTime)
            {
                EndSlowdown();
            }

            if(m_attackNoiseTimer >= 0.0f && m_attackNoiseTimer < m_attackNoiseTime)
            {
                m_attackNoiseTimer += Time.unscaledDeltaTime;
            }

            if(m_attackNoiseTimer >= m_attackNoiseTime)
            {
                EndAttackCameraNoise();
            }
        }

        /// <summary>
        /// Only arms the timer. The curve takes effect on the next unpaused exploration update, and
        /// calling this again mid-slowdown restarts the curve from 0.
        /// </summary>
        public void StartSlowdown()
        {
            m_attackSlowdownTimer = 0.0f;
        }

        /// <summary>
        /// The noise starts at once, and UpdateCombatEffects clears it after m_attackNoiseTime
        /// unscaled seconds (1 second by default).
        /// </summary>
        public void StartAttackCameraNoise()
        {
            m_attackNoiseTimer = 0.0f;
            DragonCameraEvents.SetCameraNoise(m_playerAttackCameraNoise);
        }
        
        private void EndSlowdown()
        {
            m_attackSlowdownTimer = -1.0f;
            Singleton<TimeScaleController>.Instance.TimeScale = 1.0f;
        }

        private void EndAttackCameraNoise()
        {
            m_attackNoiseTimer = -1.0f;
            DragonCameraEvents.SetCameraNoise(null);
        }

        /// <summary>
        /// Ends any slowdown and camera noise first, so a transition never begins with a reduced
        /// time scale. It then passes the flag to whichever land players exist.
        /// </summary>
        public void OnTransitionStart(bool suppressRegionFunctionality = false)
        {
            EndSlowdown();
            EndAttackCameraNoise();

            if (m_humanPlayer != null)
                m_humanPlayer.OnTransitionStart(suppressRegionFunctionality);

            if (m_dragonPlayer != null)
                m_dragonPlayer.OnTransitionStart(suppressRegionFunctionality);
        }

        /// <summary>
        /// Returns null for StatusEffect.None or when no library component was found in Awake.
        /// </summary>
        public StatusEffectData GetStatusEffectData(StatusEffect effectType)
        {
            if(m_statusEffectLibrary == null || effectType == StatusEffect.None)
            {
                return null;
            }
            return m_statusEffectLibrary.GetData(effectType);
        }

        /// <summary>
        /// Ignores the request unless switch lock zones allow it, neither player is leaving the
        /// region, and the dragon object is active. So a hidden Patch prevents any switch. The
        /// canSwitchPlayer input flag is not checked here.
        /// </summary>
        private void SwitchPlayer(ExplorationCharacterType characterType)
        {
            AIStateMachineBody.AIState humanCurrentState = m_humanPlayer.AIState;
            AIStateMachineBody.AIState dragonCurrentState = m_dragonPlayer.AIState;

            bool canSwitch = SwitchLockZone.CanSwitch && ! ArePlayersMovingToNewRegion() && m_dragonPlayer.gameObject.activeSelf;
            if(canSwitch)
            {
                m_dragonInput.StopRumble();
                m_dragonInput.CancelAllHoldButtons();
                m_currentExplorationPlayer = characterType;

                if(OnSwitchPlayer != null)
                {
                    OnSwitchPlayer(m_currentExplorationPlayer);
                }
            }
        }

        /// <summary>
        /// Returns false when no human exists. Once a human exists, a dragon is expected as well.
        /// The result is true if either one is below maximum health.
        /// </summary>
        public bool IsAnyPlayerDamaged()
        {
            if(m_humanPlayer == null)
            {
                return false;
            }

            CombatHandler pCombatHandler = m_humanPlayer.GetCombatHandler();
            CombatHandler dCombatHandler = m_dragonPlayer.GetCombatHandler();
            return pCombatHandler.CurrentHealth < pCombatHandler.MaxHealth || dCombatHandler.CurrentHealth < dCombatHandler.MaxHealth;
        }

        /// <summary>
        /// Game over happens only when the human is knocked out and the dragon is either knocked
        /// out or at Baby stage. Otherwise manual switching is locked and, if the knocked-out
        /// character was in control, control moves to the other one. This works because
        /// SwitchPlayer does not read canSwitchPlayer.
        /// </summary>
        public void PlayerIsKnockedOut( ExplorationCharacterType characterType)
        {
            if (m_humanPlayer.IsKnockedOut)
            {
                if (m_dragonPlayer.IsKnockedOut || DragonGlobalAccessor.PlayerProgress.GetCurrentDragonStage() == DragonStage.Baby)
                {
                    GameOver();
                    return;
                }
            }

            m_dragonInput.canSwitchPlayer = false;

            if (characterType == m_currentExplorationPlayer)
            {
                ExplorationCharacterType newPlayer = m_currentExplorationPlayer == ExplorationCharacterType.Human ? ExplorationCharacterType.Dragon : ExplorationCharacterType.Human;
                SwitchPlayer(newPlayer);
            }
        }

        /// <summary>
        /// Both paths push the death audio snapshot and trigger the death music. A saved checkpoint
        /// restarts there, and without one the game returns to the frontend.
        /// </summary>
        public void GameOver()
        {            
            if (OnGameOverStart != null)
            {
                OnGameOverStart();
            }

            if (DragonGlobalAccessor.PlayerProgress.IsCheckpointSet())
            {
                StartCoroutine(GameOverCheckpointRestart());

                PushDeathSnapshot();

                m_deathMusicTrigger.TriggerEvent();
            }
            else
            {
                StartCoroutine( GoToFrontend() );

                PushDeathSnapshot();

                m_deathMusicTrigger.TriggerEvent();
            }
        }

        /// <summary>
        /// Records progress as game over, then stores the camera priorities so they can be restored
        /// later. With the zoom component present, it raises a death camera to int.MaxValue
        /// priority so it wins over all others. It uses the human camera when the human is in
        /// control or the dragon is a baby, slows time and snaps to that camera.
        /// </summary>
        private IEnumerator GameOverCheckpointRestart()
        {      
            DragonGlobalAccessor.PlayerProgress.GameOver();

            ExplorationCamera explorationCam = DragonGlobalAccessor.DragonCameraController.GetExplorationCamera();
            int humanCamPriority = explorationCam.HumanCamera.Priority;
            int dragonCamPriority = explorationCam.DragonCamera.Priority;

            if (m_playerDeathZoom != null)
            {
                CinemachineVirtualCamera deathViewCamera = explorationCam.DragonCamera;
                if(m_currentExplorationPlayer == ExplorationCharacterType.Human || (m_currentExplorationPlayer == ExplorationCharacterType.Dragon && DragonGlobalAccessor.PlayerProgress.GetCurrentDragonStage() == DragonStage.Baby))
                {
                    deathViewCamera = explorationCam.HumanCamera;
                }

                deathViewCamera.Priority = int.MaxValue;
                Singleton<TimeScaleController>.Instance.TimeScale = m_playerDeathTimeScale;
                DragonCameraEvents.TransitionToCamera(deathViewCamera, blendDefinition: m_playerDeathCutBlend, snap: true);
                m_playerDeathZoom.Trigger(null, gameObject);
            }

            // Which restart path runs depends on whether the checkpoint scene is the active scene.
            SceneLoader.Scene checkpointScene = DragonGlobalAccessor.PlayerProgress.GetLastCheckpointScene();
            
            //GameOver scene does not occur when we are already in the chckpoint scene
            if(checkpointScene == SceneLoader.GetSceneFromSceneName(SceneManager.GetActiveScene().name))
            {
                // In the same scene, the game-over menu is shown and the loop waits for
                // OnRetryFromGameOverMenu to set the flag. The players are then revived and
                // respawned at the checkpoint without any scene load.
                m_transitionReady = false;
                Singleton<MenuManager>.Instance.PushMenu(typeof(GameOverMenu));

                while(!m_transitionReady)
                {
                    yield return null;
                }

                //Revive players with half life
                m_humanPlayer.Revive(true);
                m_dragonPlayer.Revive(true);
                PlayerIsRevived();

                string checkpointID = DragonGlobalAccessor.PlayerProgress.GetLastCheckpointID();
                RegionManager.Instance.SpawnPlayersFromCheckpoint(checkpointID, false);
            }
            else
            {
                //Revive players with half life
                m_humanPlayer.Revive(true);
                m_dragonPlayer.Revive(true);
                PlayerIsRevived();
                // In a different scene, no game-over menu is shown. The players are revived first,
                // then the checkpoint scene is loaded in the state SceneLoader gives for it.
                yield return LoadGameSceneCheckpoint(checkpointScene, SceneLoader.GetSceneGameState(checkpointScene));
            }
            // Once either path finishes, the time scale, zoom and camera for the current character
            // are restored. The saved priorities are put back so the int.MaxValue override does
            // not stay in place.
            Singleton<TimeScaleController>.Instance.TimeScale = 1.0f;
            explorationCam.ResetCameraZoom();

            if (CurrentExplorationCharacterType == ExplorationCharacterType.Human)
            {
                DragonCameraEvents.TransitionToCamera(explorationCam.HumanCamera, blendDefinition: m_playerDeathCutBlend, snap: true);
            }
            else
            {
                DragonCameraEvents.TransitionToCamera(explorationCam.DragonCamera, blendDefinition: m_playerDeathCutBlend, snap: true);
            }

            explorationCam.HumanCamera.Priority = humanCamPriority;
            explorationCam.DragonCamera.Priority = dragonCamPriority;

            PopDeathSnapshot();


            if(OnGameOverRetry != null)
            {
                OnGameOverRetry();
            }
        }

        /// <summary>
        /// Closing the map unpauses the game before take-off. The checkpoint ID is handed to the
        /// landing manager as a fast-travel target.
        /// </summary>
        public void FastTravel(string checkpointID)
        {
            CloseMap();
            StartPlayerTakeOff(true, checkpointID);
        }

        /// <summary>
        /// Lands at a checkpoint without loading a scene. Input stays disabled and the landing flag
        /// stays set until the coroutine has started the landing.
        /// </summary>
        internal void FastTravelLanding(string fastTravelCheckpointID)
        {
            m_isLandingRequired = true;
            m_dragonInput.DisableInput();
            StartCoroutine(FastTravelToCheckpointLanding(fastTravelCheckpointID));
        }

        private IEnumerator FastTravelToCheckpointLanding(string fastTravelCheckpointID)
        {
            m_transitionReady = false;
            TransitionLibrary.OnTransitionShouldIdle -= DoTransitionForFastTravel;
            TransitionLibrary.OnTransitionShouldIdle += DoTransitionForFastTravel;

            // DoTransitionForFastTravel finishes this fade as soon as it idles, so the players are
            // moved behind the fade.
            TransitionLibrary.StartTransition(TransitionLibrary.GetProfileFromIdentifier("Fade"), LoadingScreenType.FRONTEND);

            while (!m_transitionReady)
            {
                yield return null;
            }

            RegionManager.Instance.SpawnPlayersFromCheckpoint(fastTravelCheckpointID, true);            

            StartPlayerPreLanding();
            StartPlayerLanding();

            // Asks for the human to be in control after the landing. SwitchPlayer can still
            // refuse, for example when the dragon is inactive.
            SwitchPlayer(ExplorationCharacterType.Human);
            m_landingTakeOffManager.SetFastTravelOff();
            m_isLandingRequired = false;
        }

        /// <summary>
        /// Removes itself first so it runs only once. The flag is set even when the profile is
        /// null.
        /// </summary>
        private void DoTransitionForFastTravel(TransitionProfile profile)
        {
            TransitionLibrary.OnTransitionShouldIdle -= DoTransitionForFastTravel;
            if (profile != null)
                TransitionLibrary.FinishTransition(profile);
            m_transitionReady = true;
        }

        /// <summary>
        /// Releases the same-scene game-over wait, and resets camera shake to zero.
        /// </summary>
        public void OnRetryFromGameOverMenu()
        {
            m_transitionReady = true;
            DragonCameraEvents.SetCameraShake(0, 0);
        }

        /// <summary>
        /// Manual switching comes back only when neither land player is still knocked out.
        /// </summary>
        public void PlayerIsRevived()
        {
            if (OnAnyPlayerRevived != null)
                OnAnyPlayerRevived();

            m_dragonInput.canSwitchPlayer = !m_humanPlayer.IsKnockedOut && !m_dragonPlayer.IsKnockedOut;
        }
        
        /// <summary>
        /// The flag makes scene completion run pre-landing, and then landing once the transition
        /// finishes, instead of re-enabling input.
        /// </summary>
        public void LandFromSkyHub( SceneLoader.Scene sceneToLand, SceneLoader.SpawnPoint landSpawnPoint)
        {
            m_isLandingRequired = true;
            m_dragonInput.DisableInput();
            StartCoroutine(LoadGameScene(sceneToLand, SceneLoader.GetSceneGameState(sceneToLand), landSpawnPoint));
        }

        /// <summary>
        /// Must be run as a coroutine. The two-second wait uses real time, so the time scale does
        /// not affect it.
        /// </summary>
        public IEnumerator GotToSkyHubWithTransition( bool isFirstTimeTakeOff)
        {           
            DragonGlobalAccessor.DragonGameUIManager.HideAllMenus(false);

            yield return new WaitForSecondsRealtime(2f);
            StartPlayerTakeOff(false, isFirstTakeOff : isFirstTimeTakeOff);
        }

        /// <summary>
        /// Progress is saved before the load begins, and the SkyHub always opens in Flying at its
        /// main spawn point.
        /// </summary>
        public void GoToSkyHub()
        {
            DragonGlobalAccessor.PlayerProgress.SaveSkyHubEnter();
            StartCoroutine(LoadGameScene(SceneLoader.Scene.SkyHub, GameState.Flying, SceneLoader.SpawnPoint.Main));
        }

        /// <summary>
        /// Unlike LoadScene, this enables controller maps for the Loading state, resets control to
        /// the human, and turns off combat music and the music system once the screen idles. It
        /// raises no scene-change request, pushes no loading snapshot and leaves the spawn point as
        /// it was.
        /// </summary>
        public IEnumerator GoToFrontend(bool fromIntro = false)
        {
            m_gameStateForNextScene = GameState.Frontend;
            m_gameState = GameState.Loading;
            EnableControllerMapsByState();
            PrepareToGoToNextScene();

            m_transitionReady = false;
            m_currentScene = SceneLoader.Scene.Frontend;
            m_currentExplorationPlayer = ExplorationCharacterType.Human;

            TransitionLibrary.OnTransitionShouldIdle -= LoadTransitionReady;
            TransitionLibrary.OnTransitionShouldIdle += LoadTransitionReady;
            TransitionLibrary.StartTransition(m_transitionLoading, GetLoadingScreenTypeForScene(SceneLoader.Scene.Frontend));

            while (!m_transitionReady)
            {
                yield return null;
            }

            if(MusicCombatController.Instance != null)
                MusicCombatController.Instance.TurnOffCombatMusic();

            MusicEvents.ResetMusicSystem();

            // When coming from the intro, player progress is not reinitialized during the load.
            bool reinitializePlayerProgress = !fromIntro;
            yield return m_sceneLoader.LoadSceneFromSpawner(SceneLoader.GetSceneNameFromScene(SceneLoader.Scene.Frontend), SceneLoader.SpawnPoint.Main, blockSceneAutoLoading : true, reinitializePlayerProgress: reinitializePlayerProgress);
        }

        ///<summary>
        /// Slightly change of the original script... this function not only instantiate a credits prefab, but also does all the transitions
        /// </summary>
        public IEnumerator ShowEndCreditsWithTransition( GameObject creditsPrefab)
        {
            // Plays credits without loading a scene: the state becomes Credits, which Update does
            // not handle, and input is disabled for the credits. The fade is finished without
            // re-enabling controls, so input stays off.
            TransitionProfile fade = TransitionLibrary.GetProfileFromIdentifier("Fade");

            DragonGlobalAccessor.DragonGameUIManager.HideAllMenus(false);
            DragonGlobalAccessor.DragonInputManager.DisableInputEndCredits();

            m_gameState = GameState.Credits;
            m_transitionReady = false;
            TransitionLibrary.OnTransitionShouldIdle -= LoadTransitionReady;
            TransitionLibrary.OnTransitionShouldIdle += LoadTransitionReady;
            TransitionLibrary.StartTransition(fade, LoadingScreenType.FRONTEND);

            while (!m_transitionReady)
            {
                yield return null;
            }

            if (creditsPrefab != null)
                Instantiate(creditsPrefab);

            TransitionLibrary.FinishTransitionDontEnableControls(fade);
        }

        /// <summary>
        /// An unknown scene gives an empty name. The error is logged and the coroutine ends without
        /// changing the state.
        /// </summary>
        public IEnumerator LoadGameSceneCheckpoint(SceneLoader.Scene scene, GameState state = GameState.Exploration)
        {
            string sceneName = SceneLoader.GetSceneNameFromScene(scene);

            if (!string.IsNullOrEmpty(sceneName))
            {
                yield return LoadGameScene(sceneName, state, SceneLoader.SpawnPoint.Checkpoint);
            }
            else
            {
                Debug.LogError("An invalid call to LoadGameScene was executed. Ensure \"scene\" is a valid scene.");
            }
        }

        public IEnumerator LoadGameScene(SceneLoader.Scene scene, GameState state = GameState.Exploration, SceneLoader.SpawnPoint point = SceneLoader.SpawnPoint.Main)
        {
            string sceneName = SceneLoader.GetSceneNameFromScene(scene);

            if (!string.IsNullOrEmpty(sceneName))
            {
                yield return LoadGameScene(sceneName, state, point);
            }
            else
            {
                Debug.LogError("An invalid call to LoadGameScene was executed. Ensure \"scene\" is a valid scene.");
            }
        }

		public IEnumerator LoadGameScene(string Scene, GameState state = GameState.Exploration, SceneLoader.SpawnPoint point = SceneLoader.SpawnPoint.Main)
        {
            yield return LoadScene(Scene, state, point);
        }

        /// <summary>
        /// Sets Loading before anything else, so the per-state updates stop during the transition.
        /// The destination scene and spawn point are recorded up front for the callbacks that run
        /// after the load.
        /// </summary>
        private IEnumerator LoadScene(string scene, GameState state = GameState.Exploration, SceneLoader.SpawnPoint point = SceneLoader.SpawnPoint.Main)
        {
            m_gameState = GameState.Loading;            
            m_gameStateForNextScene = state;
            PrepareToGoToNextScene();

            m_destinationSpawnPoint = point;
            m_currentScene = SceneLoader.GetSceneFromSceneName(scene);
            m_transitionReady = false;

            TransitionLibrary.OnTransitionShouldIdle -= LoadTransitionReady;
            TransitionLibrary.OnTransitionShouldIdle += LoadTransitionReady;
            // GetLoadingScreenTypeForScene also sets the transition HUD's tips, which happens
            // while this argument is evaluated, before the transition starts.
            TransitionLibrary.StartTransition(m_transitionLoading, GetLoadingScreenTypeForScene(m_currentScene));

            if (OnGameSceneChangeRequested != null)
                OnGameSceneChangeRequested(m_gameState, state, m_currentScene);

            // Popped in SceneActivationCompleteAndPlayersReady once the new scene is ready.
            PushLoadingSnapshot();

            while (!m_transitionReady)
            {
                yield return null;
            }

            //Fix camera teleport on load
            DragonGlobalAccessor.DragonCameraController.SetCameraState();

            // The sky player is only hidden here. SceneLoadComplete destroys it after the load
            // when the destination is an exploration state.
            if (m_gameStateForNextScene != GameState.Flying && m_skyDragonPlayer != null)
            {
                m_skyDragonPlayer.gameObject.SetActive(false);
            }


            if (DragonGlobalAccessor.DragonGameUIManager != null)
            {
                DragonGlobalAccessor.DragonGameUIManager.EnableHUD(false);
                DragonGlobalAccessor.DragonGameUIManager.EnableSkyHubHUD(false);
            }

            yield return m_sceneLoader.LoadSceneFromSpawner(scene, point, blockSceneAutoLoading : true, reinitializePlayerProgress: false);
        }

        /// <summary>
        /// Clears any special tip first. Havenholm exploration at or before the
        /// HavenholmeDungeonAndBoss objective shows the intro tip and the fire screen. The frontend
        /// shows no tip but still takes its screen type from SceneLoader, as every other scene
        /// does.
        /// </summary>
        private LoadingScreenType GetLoadingScreenTypeForScene( SceneLoader.Scene nextScene)
        {
            Singleton<TransitionHUD>.Instance.ClearSpecialTipOptions();
            if (nextScene == SceneLoader.Scene.Havenholm_Exploration)
            {
                if (DragonGlobalAccessor.PlayerProgress.GetLastObjectiveCompleted() <= PlayerProgress.ObjectiveCompleted.HavenholmeDungeonAndBoss)
                {
                    Singleton<TransitionHUD>.Instance.ShowSpecialIntroTip();
                    return LoadingScreenType.HAVENHOLME_FIRE;
                }
            }
            else if (nextScene == SceneLoader.Scene.Frontend)
            {
                Singleton<TransitionHUD>.Instance.ShowNoTip();
            }

            return SceneLoader.GetLoadingScreenTypeFromScene(nextScene);
        }

        /// <summary>
        /// Stops rumble and held buttons so no input carries into the next scene, deletes the map
        /// data, and restores VFX pool values before the scene is unloaded.
        /// </summary>
        private void PrepareToGoToNextScene()
        {
            DragonGlobalAccessor.DragonInputManager.StopRumble();
            DragonGlobalAccessor.DragonInputManager.CancelAllHoldButtons();

            if (DragonGlobalAccessor.DragonGameUIManager != null)
            {
                Debug.Log("Delete map data");
                DragonGlobalAccessor.DragonGameUIManager.DeleteAllMaps();
            }

            if (VFXPool.HasInstance)
            {
                VFXPool.Instance.RestorePoolValues();
            }
        }

        /// <summary>
        /// A one-shot handler: it unsubscribes, releases the waiting loop and then raises the idle
        /// event.
        /// </summary>
        private void LoadTransitionReady(TransitionProfile profile)
        {
            TransitionLibrary.OnTransitionShouldIdle -= LoadTransitionReady;
            m_transitionReady = true;

            if (OnGameSceneChangedLoadingScreenIdle != null)
                OnGameSceneChangedLoadingScreenIdle();
        }

        /// <summary>
        /// An exploration destination destroys the sky player, and a Flying destination destroys
        /// both land players. Other destinations keep whatever players exist.
        /// </summary>
        public void SceneLoadComplete(string scene)
        {
            if(m_gameStateForNextScene == GameState.Exploration || m_gameStateForNextScene == GameState.ExplorationDungeon || m_gameStateForNextScene == GameState.Flying)
            {
                //This is to ensure that there is not a duplicate of the next scene player sittig around
                DestroyUnusedPlayers(m_gameStateForNextScene);
            }

            if(OnSceneLoadedComplete != null)
                OnSceneLoadedComplete();
        }

        /// <summary>
        /// The event sees the old state, which is Loading, along with the new one. Only after the
        /// event is the pending state committed.
        /// </summary>
        public void SceneActivationComplete(string scene)
        {
            if (OnGameSceneChanged != null)
                OnGameSceneChanged(m_gameState, m_gameStateForNextScene, SceneLoader.GetSceneFromSceneName(scene));

            m_gameState = m_gameStateForNextScene;
        }

        /// <summary>
        /// Needs SceneActivationComplete to have run first, because the HUD and controller-map
        /// steps read the committed state. For a landing, the player models are hidden here, and
        /// the landing itself starts only when the transition finishes.
        /// </summary>
        public void SceneActivationCompleteAndPlayersReady(string scene)
        {
            // Unity bug: Cameras are not being repositioned immediately upon scene load. Provides one frame of the last saved camera position. moves on the next frame
            // unity editor isn't seeing much of a difference between doing this every frame here and the previous way that has OnPlayersReadyToMove check the scene camera positions
            DragonGlobalAccessor.DragonCameraController.SetCameraState(); 

            if (m_landingTakeOffManager != null)
                m_landingTakeOffManager.InitVFXForScene(SceneLoader.GetSceneFromSceneName(scene));

            if (m_isLandingRequired)
                StartPlayerPreLanding();
            
            if (IsInExplorationState() || IsInFlightState())
            {
                DragonGlobalAccessor.DragonGameUIManager.ActivateCurrentHUD();
                DragonGlobalAccessor.DragonGameUIManager.SetObjectiveType(m_currentScene);
            }
            
            EnableControllerMapsByState();
            PopLoadingSnapshot();

            StartCoroutine(DelayedFinishLoadingTransition(scene));
        }

        /// <summary>
        /// Waits FRAME_DELAY end-of-frame steps before finishing. It subscribes to the finished
        /// event before calling FinishTransition, so a callback that fires at once is not missed.
        /// </summary>
        private IEnumerator DelayedFinishLoadingTransition( string scene)
        {
            var waitFrame = new WaitForEndOfFrame();
            for (int delayFrame = 0; delayFrame < FRAME_DELAY; delayFrame++)
            {
                yield return waitFrame;
            }

            TransitionLibrary.OnTransitionFinished += OnSceneLoadedAndTransitionFinished;
            TransitionLibrary.FinishTransition(m_transitionLoading);

            if (DragonGlobalAccessor.DragonGameUIManager != null)
            {
                DragonGlobalAccessor.DragonGameUIManager.ShowBannerForScene(SceneLoader.GetSceneFromSceneName(scene));
            }

            // With no controller connected, the input manager's controller check is run right
            // after the load.
            if (!GlobalAccessor.InputManager.IsAnyControllerConnected())
            {
                GlobalAccessor.InputManager.CheckIfThereIsAnyControllerForPlayer(string.Empty, true);
            }
        }

        /// <summary>
        /// A one-shot handler. It raises the transition event, then either re-enables input or
        /// starts the landing, and always clears the landing flag.
        /// </summary>
        private void OnSceneLoadedAndTransitionFinished(TransitionProfile profile)
        {
            TransitionLibrary.OnTransitionFinished -= OnSceneLoadedAndTransitionFinished;

            if (OnSceneTransitionComplete != null)
                OnSceneTransitionComplete();

            if (!m_isLandingRequired)
                m_dragonInput.ForceEnableInput();
            else
            {
                if (!RegionManager.Instanced)
                    Debug.LogError("OnSceneLoadedAndTransitionFinished with no region manager");

                StartPlayerLanding();
            }

            m_isLandingRequired = false;
        }
        
        // Audio mixer snapshots
        public void PushLoadingSnapshot()
        {
            // A snapshot is pushed only when one is assigned. Its pop in PopLoadingSnapshot uses
            // the same check, so the pair stays balanced.
            if(m_loadingAudioSnapshot != null)
                MixerEvents.PushMixerSnapshot(m_loadingAudioSnapshot, m_loadingAudioSnapshotPushTransTime);
        }
        
        public void PopLoadingSnapshot()
        {
            if (m_loadingAudioSnapshot)
                MixerEvents.PopMixerSnapshot(m_loadingAudioSnapshotPopTransTime);
        }

        public void PushDeathSnapshot()
        {            
            if (m_deathAudioSnapshot != null)
                MixerEvents.PushMixerSnapshot(m_deathAudioSnapshot, m_deathAudioSnapshotPushTransTime);
        }

        /// <summary>
        /// Pops with the death transition time, provided a death snapshot is assigned.
        /// </summary>
        public void PopDeathSnapshot()
        {
            if (m_deathAudioSnapshot)
                MixerEvents.PopMixerSnapshot(m_deathAudioSnapshotPopTransTime);
        }        

        /// <summary>
        /// Needs the landing manager and both land players to exist. Input is disabled and combat
        /// effects are ended before the fade. DoTeleportPlayersForTakeOff does the actual take-off
        /// once the fade idles.
        /// </summary>
        public void StartPlayerTakeOff(bool fastTravel = false, string checkpointID = "", bool isFirstTakeOff=false)
        {
            if (fastTravel)
                m_landingTakeOffManager.SetFastTravelOn(checkpointID);

            m_landingTakeOffManager.PrepareForTakeOff(isFirstTakeOff);
            DragonGlobalAccessor.DragonInputManager.DisableInput();
            OnTransitionStart();
            m_humanPlayer.EnterLandingTakeOffState(false, isFirstTakeOff);
            m_dragonPlayer.EnterLandingTakeOffState(false, isFirstTakeOff);

            TransitionLibrary.OnTransitionShouldIdle -= DoTeleportPlayersForTakeOff;
            TransitionLibrary.OnTransitionShouldIdle += DoTeleportPlayersForTakeOff;
            TransitionLibrary.StartTransition(TransitionLibrary.GetProfileFromIdentifier("Fade"), LoadingScreenType.FRONTEND);
        }

        /// <summary>
        /// Hides both models before the landing plays. StartPlayerLanding continues the sequence.
        /// </summary>
        public void StartPlayerPreLanding()
        {
            m_humanPlayer.EnableModel(false);
            m_humanPlayer.PerformPreLanding();
            m_dragonPlayer.EnableModel(false);            
            m_dragonPlayer.PerformPreLanding();
        }

        /// <summary>
        /// The human is moved to the dragon's position and facing, so both start the landing
        /// animation together. The landing manager syncs it with no transition profile.
        /// </summary>
        public void StartPlayerLanding()
        {
            m_humanPlayer.PerformLanding();
            m_dragonPlayer.PerformLanding();

            m_humanPlayer.Teleport(m_dragonPlayer.transform.position);
            m_humanPlayer.transform.rotation = m_dragonPlayer.transform.rotation;

            DragonGlobalAccessor.DragonCameraController.ActivateLandingCam(false);
            m_landingTakeOffManager.StartAnimationSync(true, null);
        }

        /// <summary>
        /// Clears the reference even if the object is already gone. CheckPlayersForSpawning creates
        /// a new manager the next time land players are spawned.
        /// </summary>
        public void FinishLandingTakeOff()
        {
            if(m_landingTakeOffManager != null && m_landingTakeOffManager.gameObject != null)
            {
                Destroy(m_landingTakeOffManager.gameObject);
            }
            m_landingTakeOffManager = null;
        }

        /// <summary>
        /// One-shot on transition idle. The human takes off with the dragon's transform, the dragon
        /// with none. The idle profile is handed to the landing manager's animation sync.
        /// </summary>
        void DoTeleportPlayersForTakeOff(TransitionProfile profile)
        {
            TransitionLibrary.OnTransitionShouldIdle -= DoTeleportPlayersForTakeOff;            
            
            m_humanPlayer.PerformTakeOff(m_dragonPlayer.transform);
            m_dragonPlayer.PerformTakeOff(null);
            
            DragonGlobalAccessor.DragonCameraController.ActivateTakeOffCam();
            m_landingTakeOffManager.StartAnimationSync(false, profile);
        }

        public ExplorationCharacterType GetCurrentExplorationPlayerType()
        {
            return m_currentExplorationPlayer;
        }

        private void SetCurrentExplorationPlayerType( ExplorationCharacterType playerType )
        {
            m_currentExplorationPlayer = playerType;
        }

        public Player GetCurrentExplorationPlayer()
        {
            // Any type other than Human maps to the dragon. The result can be null before the
            // players are registered.
            return m_currentExplorationPlayer == ExplorationCharacterType.Human ? m_humanPlayer : m_dragonPlayer;
        }

        public Player GetNonCurrentExplorationPlayer()
        {
            return m_currentExplorationPlayer == ExplorationCharacterType.Human ? m_dragonPlayer : m_humanPlayer;
        }

        public bool IsCurrentExplorationPlayer(GameObject gameObject)
        {
            Player tempPlayer = null;
            return IsCurrentExplorationPlayer(gameObject, ref tempPlayer);
        }

        public bool IsCurrentExplorationPlayer(GameObject gameObject, ref Player player)
        {
            // True only for an object with a Player component whose CharacterType is the character
            // currently in control. The ref parameter receives that component either way.
            return IsValidExplorationPlayer(gameObject, ref player) && player.CharacterType == CurrentExplorationCharacterType;
        }

        public bool IsValidExplorationPlayer(GameObject gameObject)
        {
            Player tempPlayer = null;
            return IsValidExplorationPlayer(gameObject, ref tempPlayer);
        }

        public bool IsValidExplorationPlayer(GameObject gameObject, ref Player player)
        {
            // The match is based only on a Player component being present, and the found component
            // is returned through the ref parameter.
            player = gameObject.GetComponent<Player>();
            return player != null;
        }

        public bool IsValidFlightPlayer(GameObject gameObject)
        {
            SkyPlayer player = gameObject.GetComponent<SkyPlayer>();
            return player != null;
        }

        /// <summary>
        /// Checks the object against the player kind for the current state. During Loading,
        /// Frontend, Intro, Credits and None, no object counts as a player.
        /// </summary>
        public bool IsValidPlayer(GameObject gameObject)
        {
            bool returnValue = false;

            switch (GameState)
            {
                case GameState.Exploration:
                case GameState.ExplorationDungeon:
                    returnValue = IsValidExplorationPlayer(gameObject);
                    break;
                case GameState.Flying:
                    returnValue = IsValidFlightPlayer(gameObject);
                    break;

                case GameState.Frontend:
                case GameState.Loading:
                case GameState.Intro:
                case GameState.Credits:
                case GameState.None:
                    returnValue = false;
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Overwrites any earlier registration. Every non-Human type is stored in the dragon slot.
        /// </summary>
        public void RegisterExplorationPlayer(ExplorationCharacterType playerType, Player player)
        {
            if (playerType == ExplorationCharacterType.Human)
            {
                m_humanPlayer = player;
            }
            else
            {
                m_dragonPlayer = player;
            }
        }

        public bool IsExplorationPlayerRegistered(ExplorationCharacterType playerType)
        {
            if(playerType == ExplorationCharacterType.Human && m_humanPlayer != null)
            {
                return true;
            }

            if(playerType == ExplorationCharacterType.Dragon && m_dragonPlayer != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Any previous sky player is destroyed, with an error logged, before the new one is
        /// stored.
        /// </summary>
        public void RegisterSkyPlayer(SkyPlayer player)
        {
            if (m_skyDragonPlayer !=null && m_skyDragonPlayer.gameObject != null)
            {
                Destroy(m_skyDragonPlayer.gameObject);
                Debug.LogError("Flight player not destroyed correctly");
            }

            m_skyDragonPlayer = player;
        }

        public bool IsSkyPlayerRegistered()
        {
            return (m_skyDragonPlayer != null);
        }

        public Player GetExplorationPlayerOfType(ExplorationCharacterType playerType)
        {
            return playerType == ExplorationCharacterType.Human ? m_humanPlayer : m_dragonPlayer;
        }

        public SkyPlayer GetSkyPlayer()
        {
            return m_skyDragonPlayer;
        }
        
        public void AddHeartDisplay(PlayerHeartsDisplay playerHearts)
        {
            // The CharacterType decides the slot. Registering a second display of the same type
            // replaces the first.
            m_playerHeartsDisplays[(int)playerHearts.CharacterType] = playerHearts;
        }

        /// <summary>
        /// Waits one end of frame, then registers every slot with its player. Both slots must hold
        /// a display by then.
        /// </summary>
        public IEnumerator InitializeHeartDisplays()
        {
            //Some hearts dokidoki, lets wait a frame for them to initialize.
            yield return new WaitForEndOfFrame();
            
            for (int i = 0; i < m_playerHeartsDisplays.Length; i++)
            {
                m_playerHeartsDisplays[i].RegisterWithPlayer();
            }
        }
        
        /// <summary>
        /// Skips empty slots, so it can run before both displays have been added.
        /// </summary>
        public void RefreshHeartDisplays()
        {
            if (m_playerHeartsDisplays != null)
            {
                for (int i = 0; i < m_playerHeartsDisplays.Length; i++)
                {
                    if (m_playerHeartsDisplays[i] != null)
                    {
                        m_playerHeartsDisplays[i].Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// For land play, it creates only the missing human, dragon and landing manager. The dragon
        /// prefab follows the current dragon stage, or BroadWing when no progress is loaded. The
        /// deactivate flag applies whatever isFlying is, and also covers the sky player.
        /// </summary>
        public void CheckPlayersForSpawning(bool isFlying, bool deactivate = false)
        {
            if(!isFlying)
            {
                if(m_humanPlayer == null)
                {
                    GameObject humanObject = Instantiate(m_humanPlayerPrefab);
                    m_humanPlayer = humanObject.GetComponent<Player>();
                }

                if(m_dragonPlayer == null)
                {
                    GameObject dragonObject = null;
                    if (playerProgress != null)
                    {
                        switch (playerProgress.GetCurrentDragonStage())
                        {
                            case DragonStage.Baby:
                                dragonObject = Instantiate(m_babyDragonPlayerPrefab);
                                break;
                            case DragonStage.BroadWing:
                                dragonObject = Instantiate(m_broadWingDragonPlayerPrefab);
                                break;
                            case DragonStage.TitanWing:
                                dragonObject = Instantiate(m_titanWingDragonPlayerPrefab);
                                break;
                        }
                    }
                    else
                    {
                        dragonObject = Instantiate(m_broadWingDragonPlayerPrefab);
                    }

                    m_dragonPlayer = dragonObject.GetComponent<Player>();
                }

                if(m_landingTakeOffManager == null)
                {
                    GameObject landingObject = Instantiate(m_landingAndTakeOffPrefab);
                    m_landingTakeOffManager = landingObject.GetComponent<DragonLandingAndTakeOffManager>();
                }

                if (OnExplorationPlayersSpawned != null)
                    OnExplorationPlayersSpawned();

                StartCoroutine(InitializeHeartDisplays());
                
                // Before the Dragon objective is complete, the dragon is hidden right after
                // spawning.
                if (m_dragonPlayer != null && playerProgress != null && playerProgress.GetLastObjectiveCompleted() < PlayerProgress.ObjectiveCompleted.HavenholmeDungeonAndBoss)
                {
                    // Hiding the dragon also disables switching, because SwitchPlayer requires the
                    // dragon object to be active.
                    HidePatch();
                }
            }

            if (deactivate)
            {
                if (m_skyDragonPlayer) m_skyDragonPlayer.gameObject.SetActive(false);
                if (m_humanPlayer) m_humanPlayer.gameObject.SetActive(false);
                if (m_dragonPlayer) m_dragonPlayer.gameObject.SetActive(false);
            }
        }

        public void InitializeSkyPlayer()
        {
            m_skyDragonPlayer.Initialize();
        }

        /// <summary>
        /// The position and rotation are kept before the old dragon is destroyed, so the new stage
        /// appears in the same spot.
        /// </summary>
        public void SwitchDragonEvolve()
        {
            Vector3 position = m_dragonPlayer.transform.position;
            Quaternion rotation = m_dragonPlayer.transform.rotation;

            Destroy(m_dragonPlayer.gameObject);

            StartCoroutine(SpawnDragonStage(position, rotation));
        }

        /// <summary>
        /// Waits a frame after Destroy, and then another after creating the new dragon, before
        /// m_dragonPlayer is reassigned. Until then the field still refers to the destroyed dragon.
        /// The new dragon is then placed in dialogue, registered with the dialogue executor as
        /// "Patch", and given a camera update and hearts.
        /// </summary>
        private IEnumerator SpawnDragonStage(Vector3 position, Quaternion rotation)
        {
            yield return null;

            switch (DragonGlobalAccessor.PlayerProgress.GetCurrentDragonStage())
            {
                case DragonStage.Baby:
                    GameObject dragonBaby = Instantiate(m_babyDragonPlayerPrefab);

                    yield return null;
                    m_dragonPlayer = dragonBaby.GetComponent<Player>();
                    break;

                case DragonStage.BroadWing:
                    GameObject dragonAdult = Instantiate(m_broadWingDragonPlayerPrefab);

                    yield return null;
                    m_dragonPlayer = dragonAdult.GetComponent<Player>();
                    break;

                case DragonStage.TitanWing:
                    GameObject dragonTitan = Instantiate(m_titanWingDragonPlayerPrefab);

                    yield return null;
                    m_dragonPlayer = dragonTitan.GetComponent<Player>();
                    break;
            }

            m_dragonPlayer.transform.position = position;
            m_dragonPlayer.transform.rotation = rotation;

            m_dragonPlayer.AIBody.Idle();
            m_dragonPlayer.EnterDialog();
            DialogueExecutor.Instance.AddOrRefreshAI("Patch");
            DragonGlobalAccessor.DragonCameraController.UpdateExplorationCamera();

            StartCoroutine(InitializeHeartDisplays());
        }
        
        /// <summary>
        /// Exploration states remove only the sky player. Every other state removes both land
        /// players. Each destruction is logged as an error.
        /// </summary>
        private void DestroyUnusedPlayers(GameState gameState)
        {
            switch (gameState)
            {
                case GameState.ExplorationDungeon:
                case GameState.Exploration:
                    if (m_skyDragonPlayer != null && m_skyDragonPlayer.gameObject != null)
                    {
                        Destroy(m_skyDragonPlayer.gameObject);
                        Debug.LogError("Destroy sky dragon");
                    }
                    m_skyDragonPlayer = null;
                    break;
                default:
                    if (m_humanPlayer != null && m_humanPlayer.gameObject != null)
                    {
                        Destroy(m_humanPlayer.gameObject);
                        Debug.LogError("Destroy human");
                    }
                    if (m_dragonPlayer != null && m_dragonPlayer.gameObject != null)
                    {
                        Destroy(m_dragonPlayer.gameObject);
                        Debug.LogError("Destroy land dragon");
                    }
                    m_humanPlayer = null;
                    m_dragonPlayer = null;
                    break;
            }
        }

        /// <summary>
        /// Also makes IsPatchActive false and blocks SwitchPlayer until ShowPatch is called.
        /// </summary>
        public void HidePatch()
        {
            if (m_dragonPlayer != null)
            {
                m_dragonPlayer.gameObject.SetActive(false);
            }

            if (OnPatchHide != null)
            {
                OnPatchHide();
            }
        }

        public void ShowPatch()
        {
            if (m_dragonPlayer != null)
            {
                m_dragonPlayer.gameObject.SetActive(true);
            }

            if (OnPatchShow != null)
            {
                OnPatchShow();
            }
        }
        
        /// <summary>
        /// Sends both characters to the same destination with zero duration, follower first and
        /// then leader.
        /// </summary>
        public void SetCharacterDestination(Transform destination, AIMovement.State state)
        {
            SetCharacterDestination(0f, ExplorationCharacterRole.Follower, destination, state);
            SetCharacterDestination(0f, ExplorationCharacterRole.Leader, destination, state);
        }
        
        /// <summary>
        /// The leader is the character in control and the follower is the other one. The optional
        /// callback goes only to the character addressed.
        /// </summary>
        public void SetCharacterDestination(float duration, ExplorationCharacterRole role, Transform destination, AIMovement.State state, YieldableEvent.OnEventCompletedHandler onDestinationReached = null)
        {
            switch (role)
            {
                case ExplorationCharacterRole.Leader:
                    GetCurrentExplorationPlayer().SetCharacterDestination(duration, destination, state, onDestinationReached);
                    break;

                case ExplorationCharacterRole.Follower:
                    GetNonCurrentExplorationPlayer().SetCharacterDestination(duration, destination, state, onDestinationReached);
                    break;
            }
        }

        public void SetCurrentRegionLinkEvent(TriggerRegionLinkEvent linkEvent)
        {
            m_currentRegionLinkEvent = linkEvent;
        }

        /// <summary>
        /// Turns the stored link's trigger back on once, then forgets it, so later calls do nothing
        /// until a new link is stored.
        /// </summary>
        public void EnablePreviousRegionTransitionEvent()
        {
            if(m_currentRegionLinkEvent != null)
            {
                m_currentRegionLinkEvent.SetRegionTriggerEnabled(true);
                m_currentRegionLinkEvent = null;
            }
        }

        /// <summary>
        /// Both land players must exist. They are placed on the same target transform.
        /// </summary>
        public void TeleportPlayersToPosition(Transform target)
        {
            m_humanPlayer.Teleport(target);
            m_dragonPlayer.Teleport(target);
        }
        
        public void CelebrateEvent()
        {
            if(m_dragonPlayer != null)
            {
                m_dragonPlayer.CelebrateEvent();
            }
        }

        public PopUpDialogData TakeOffConfirmPopupData()
        {
            // Any scene that is not a boss scene gets the dungeon popup.
            if(IsInBossScene())
                return m_takeOffBossPopupData;
            else
                return m_takeOffDungeonPopupData;
        }

        private void HandleOnPlayerProgressBeforeSave()
        {

        }

        private void HandlePlayerProgressLoaded(StorageResult result)
        {
            if (result.type == StorageResult.Type.Loaded)
            {
            }
            else if (result.type != StorageResult.Type.LoadNotFound)
            {
            }
        }

        private void HandlePlayerConfigLoaded(StorageResult result)
        {
            // The config is marked loaded both when it was read and when none was found.
            if (result.type == StorageResult.Type.Loaded || result.type == StorageResult.Type.LoadNotFound)
            {
                playerConfig.OnConfigLoaded();
            }
        }

        //This is to handle the special case where we don't know the active controller
        //NOTE: We should handle this when we pause a menu to see what happens
        private void EnableControllerMapsByState()
        {
            // Enables maps for the state at the time of the call; GoToFrontend, for example, calls
            // it while the state is Loading. If input is not ready yet, a single coroutine does
            // this later instead.
            if(m_dragonInput != null && m_dragonInput.IsReady)
            {
                m_dragonInput.SetGameStateMapsActive(m_gameState, true);
            }
            else if(m_enableControllerEnumerator == null)
            {
                m_enableControllerEnumerator = StartCoroutine(DelayedEnableControllerMaps());
            }
        }

        /// <summary>
        /// Polls every frame. When input is ready, it uses the state at that moment, which may
        /// differ from the state when it was started.
        /// </summary>
        private IEnumerator DelayedEnableControllerMaps()
        {
            while (m_dragonInput == null || !m_dragonInput.IsReady)
            {
                yield return null;
            }

            m_dragonInput.SetGameStateMapsActive(m_gameState, true);

            m_enableControllerEnumerator = null;
        }

        public float GetMaxAirstrikeCooldown()
        {
            // Returns 0 when no AirstrikeManager was found in Awake.
            if (m_airStrikeManager)
            {
                return m_airStrikeManager.MaxAirstrikeCooldown();
            }
            return 0f;
        }

        protected virtual void OnApplicationQuit()
        {
            // Sets a global flag that the application is quitting.
            DragonGlobalAccessor.IsQuitting = true;
        }
        
        /// <summary>
        /// After the base teardown, the progress manager, the config and the storage manager are
        /// each disposed if they exist.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (playerProgressManager != null)
            {
                playerProgressManager.Dispose();
            }
            if (playerConfig != null)
            {
                playerConfig.Dispose();
            }
            if(m_storageManager != null)
            {
                m_storageManager.Dispose();
            }
        }
    }
}
