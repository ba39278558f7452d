using System.Collections.Generic;
using Sellaren.Dragon;
using UnityEngine;

namespace Sellaren
{
	/// <summary>
	/// Base of the game object: owns the platform, user, storage, presence and system dialog
	/// managers, the UI event bus and the player config, and pauses and resumes the game.
	/// </summary>
	public class Game : BaseObject, SystemDialogManager.IPauser
	{
		public delegate void PlayerChangedHandler(Pawn pawn);

		public event GamePauseHandler OnGamePaused;
		public event GamePauseHandler OnGameResumed;

		private event PlayerChangedHandler OnPlayerChanged;

		[System.NonSerialized]
		public PlayerConfig playerConfig;

		[SerializeField]
		private GameObject m_playerPrefab;

		protected StorageManager m_storageManager;
		protected PlatformManager m_platformManager;
		protected UserManager m_userManager;
		protected SystemDialogManager m_systemDialogManager;
		protected PresenceManager m_presenceManager;
		protected bool m_hasInitializedPlatform;
		protected string m_version;

		private UIEventBus m_uiEventBus;
		private bool m_isPaused;
		private int m_pauseCount;
		private float m_timeScaleBeforePause = 1.0f;
		private PlayerPawn m_player;
		private List<PlayerSpawner> m_playerSpawners = new List<PlayerSpawner>();

		public bool IsPaused
		{
			get { return m_isPaused; }
		}

		public bool HasInitializedPlatform
		{
			get { return m_hasInitializedPlatform; }
		}

		public PlatformManager platformManager
		{
			get { return m_platformManager; }
		}

		public UserManager userManager
		{
			get { return m_userManager; }
		}

		public PresenceManager presenceManager
		{
			get { return m_presenceManager; }
		}

		public UIEventBus uiEventBus
		{
			get { return m_uiEventBus; }
		}

		protected override void Awake()
		{
			base.Awake();

			GlobalAccessor.Game = this;

			m_uiEventBus = new UIEventBus();

			// Every platform dependent gets Init once the platform API is up, and Update from then
			// on through the platform manager.
			m_platformManager = new PlatformManager();
			m_userManager = new UserManager();
			m_storageManager = new StorageManager(this);
			m_systemDialogManager = new SystemDialogManager(this);
			m_presenceManager = new PresenceManager();

			m_platformManager.RegisterPlatformDependent(m_userManager);
			m_platformManager.RegisterPlatformDependent(m_storageManager);
			m_platformManager.RegisterPlatformDependent(m_systemDialogManager);
			m_platformManager.RegisterPlatformDependent(m_presenceManager);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (GlobalAccessor.Game == this)
			{
				GlobalAccessor.Game = null;
			}
		}

		/// <summary>
		/// Stops the game and tells the listeners, which open the pause menu.
		/// </summary>
		public virtual void PauseGame(bool changingPauseMenu)
		{
			BasePause();

			if (OnGamePaused != null)
			{
				OnGamePaused(changingPauseMenu);
			}
		}

		public virtual void UnpauseGame(bool changingPauseMenu)
		{
			BaseUnpause();

			if (OnGameResumed != null)
			{
				OnGameResumed(changingPauseMenu);
			}
		}

		/// <summary>
		/// Stops the game without opening the pause menu, for pop-ups and overlays.
		/// </summary>
		public void PauseNoMenu()
		{
			BasePause();
		}

		public void UnpauseNoMenu()
		{
			BaseUnpause();
		}

		/// <summary>
		/// Pauses nest: each BasePause needs its own BaseUnpause before time runs again.
		/// </summary>
		protected void BasePause()
		{
			m_pauseCount++;
			if (!m_isPaused)
			{
				m_isPaused = true;
				m_timeScaleBeforePause = TimeScaleController.HasInstance ? TimeScaleController.Instance.TimeScale : Time.timeScale;
				Time.timeScale = 0.0f;
			}
		}

		protected void BaseUnpause()
		{
			if (m_pauseCount > 0)
			{
				m_pauseCount--;
			}

			if (m_isPaused && m_pauseCount == 0)
			{
				m_isPaused = false;
				Time.timeScale = TimeScaleController.HasInstance ? TimeScaleController.Instance.TimeScale : m_timeScaleBeforePause;
			}
		}

		void SystemDialogManager.IPauser.Pause()
		{
			PauseNoMenu();
		}

		void SystemDialogManager.IPauser.Unpause()
		{
			UnpauseNoMenu();
		}

		public void RegisterSpawner(PlayerSpawner spawner)
		{
			if (!m_playerSpawners.Contains(spawner))
			{
				m_playerSpawners.Add(spawner);
			}
		}

		public void UnregisterSpawner(PlayerSpawner spawner)
		{
			m_playerSpawners.Remove(spawner);
		}

		/// <summary>
		/// Creates the player at the spawner. Refused (null) while a player is alive, for an
		/// unregistered spawner, or when there is no player prefab.
		/// </summary>
		public PlayerPawn SpawnPlayer(PlayerSpawner spawner)
		{
			if (m_player != null || m_playerPrefab == null || !m_playerSpawners.Contains(spawner))
			{
				return null;
			}

			GameObject playerObject = Instantiate(m_playerPrefab, spawner.transform.position, spawner.transform.rotation);
			PlayerPawn player = playerObject.GetComponent<PlayerPawn>();
			if (player == null)
			{
				Debug.LogError("Game.SpawnPlayer: player prefab has no PlayerPawn.");
				Destroy(playerObject);
				return null;
			}

			player.OnDeSpawn += HandlePlayerDeSpawn;
			SetPlayer(player);
			return player;
		}

		public PlayerPawn GetPlayer()
		{
			return m_player;
		}

		/// <summary>
		/// Reports the current player at once, and every later change of player.
		/// </summary>
		public PlayerPawn GetPlayer(PlayerChangedHandler onPlayerChanged)
		{
			if (onPlayerChanged != null)
			{
				OnPlayerChanged -= onPlayerChanged;
				OnPlayerChanged += onPlayerChanged;
				onPlayerChanged(m_player);
			}
			return m_player;
		}

		private void HandlePlayerDeSpawn(Pawn pawn)
		{
			pawn.OnDeSpawn -= HandlePlayerDeSpawn;
			if (pawn == m_player)
			{
				SetPlayer(null);
				Destroy(pawn.gameObject);
			}
		}

		private void SetPlayer(PlayerPawn player)
		{
			m_player = player;
			if (OnPlayerChanged != null)
			{
				OnPlayerChanged(player);
			}
		}
	}
}
