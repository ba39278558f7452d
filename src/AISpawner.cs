using System.Collections.Generic;
using UnityEngine;
using Sellaren.Dragon;

namespace Sellaren
{

	[System.Serializable]
	public class AISpawnSettings
	{
		public int count = 1;
		public float startDelay;
		public float delayBetweenSpawns = 0.5f;

		[Tooltip("Set this to true to force the enemy to follow the path till the end before engaging the player")]
		public bool followEntryPathTillEnd;
		[Tooltip("The first waypoint of the path the enemy will follow after spawning")]
		public Waypoint entryPathWaypoint;

		[Tooltip("Enable this to have the AI Director use this one if there is room for more enemies")]
		public bool isFiller;
		/// <summary>
		/// Compared squared against distances; sqrFillerRadius is derived at setup, e.g. 20 gives
		/// 400.
		/// </summary>
		public float fillerRadius = 20f;
		/// <summary>
		/// Not serialized, so it must be recomputed from fillerRadius each time the settings are
		/// set up.
		/// </summary>
		[System.NonSerialized]
		public float sqrFillerRadius;
	}

	public class AISpawner : Spawner
	{
		public delegate void OnCanRespawnHandler(ISpawnable spawnable, AIPool.SpawnableType spawnableType);
		public delegate void OnSpawnableHandler(ISpawnable spawnable);
		public delegate void OnReviveBossHandler();

		/// <summary>
		/// What starts the spawner. Trigger volumes (and region restarts, once started) call
		/// Trigger; the other kinds wait for their own moment through TriggerSpawn.
		/// </summary>
		public enum SpawnTrigger
		{
			OnEnable,
			OnTriggerEvent,
			OnDialogueActivated,
		}

		/// <summary>
		/// Raised when a restart finds a boss of a spawner still alive, so the boss and its room
		/// reset instead of a second boss being spawned.
		/// </summary>
		public static event OnReviveBossHandler OnReviveBoss;

		public event OnSpawnableHandler OnSpawnedInstance;
		public event OnSpawnableHandler OnDespawnedInstance;

		[SerializeField]
		private AISpawnSettings m_spawnSettings;

		[Header("Pool Settings")]
		[SerializeField]
		private AIPool.SpawnableType m_spawnType;

		/// <summary>
		/// Handed to the spawned instances in turn: the n-th spawn gets entry n, wrapping around.
		/// Without entries the instances spawn with no profile.
		/// </summary>
		[SerializeField]
		private SpawnProfileEntry[] m_spawnProfile;

		[SerializeField]
		private SpawnTrigger m_spawnTrigger;

		/// <summary>
		/// Spawn a new instance after delayBetweenSpawns in place of one that despawns.
		/// </summary>
		[SerializeField]
		private bool m_respawn;

		private bool m_spawnTriggerReceived;

		private Region m_region;

		private List<ISpawnable> m_instances = new List<ISpawnable>();

		/// <summary>
		/// The AI bodies of every spawner that are in the world, shared by all spawners.
		/// </summary>
		private static List<AIStateMachineBody> m_liveSpawnables = new List<AIStateMachineBody>();

		public Vector3 maxRandomSpawnOffset = Vector3.one;

		public Vector3 fillerOffset = new Vector3(0, 0, 0);

		private int m_spawnCount = 0;
		private int m_deadCount;
		private bool m_active = false;

		private float m_countdown = 0;

		/// <summary>
		/// The distance to the player is updated on different frames for
		/// different AISpawners spreading out the CPU load.
		/// </summary>
		private const int FRAME_SPREAD = 5;
		private static int m_uniqueCounter = 0;
		private int m_updateFrame = 0;

		private PlayerPawn m_player;

		public Vector3 spawnPositionCenter
		{
			get { return cachedTransform.position; }
		}

		public Vector3 spawnPosition
		{
			get
			{
				// Add a random offset to the central spawn position
				Vector3 center = spawnPositionCenter;
				// Offset is a point in the unit sphere scaled per axis, e.g. maxRandomSpawnOffset
				// (2,0,2) keeps spawns on the same height.
				Vector3 randomOffset = Random.insideUnitSphere;
				randomOffset.Scale(maxRandomSpawnOffset);
				return center + randomOffset;
			}
		}

		public Vector3 fillerPosition
		{
			get { return cachedTransform.position + fillerOffset; }
		}

		public bool IsSpawning()
		{
			return m_active;
		}

		public void ResetSpawnCount()
		{
			m_spawnCount = m_deadCount = 0;

			// Instances still in the world stay and count as spawned; a boss among them is
			// revived rather than spawned again.
			bool bossAlive = false;
			for (int i = 0; i < m_instances.Count; i++)
			{
				BaseObject baseObject = m_instances[i].GetBaseObject();
				if (baseObject != null)
				{
					m_spawnCount++;
					if (baseObject.GetComponent<AIStateMachineBodyBossDragon>() != null)
					{
						bossAlive = true;
					}
				}
			}

			if (bossAlive && OnReviveBoss != null)
			{
				OnReviveBoss();
			}
		}

		public static List<AIStateMachineBody> GetLiveSpawnables()
		{
			return m_liveSpawnables;
		}

		public int NumberOfLivingEnemies
		{
			// Clamped at zero because DeSpawn lowers the spawn count and can drop it below the
			// death count.
			get { return System.Math.Max(0, m_spawnCount - m_deadCount); }
		}

		public int NumberOfEnemiesToSpawn
		{
			get
			{
				if (m_spawnSettings == null)
				{
					// Settings may be read before Awake; if still missing, the spawner destroys
					// itself and the access below throws.
					SetupSpawnSettings();
				}

				return m_spawnSettings.count;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			enabled = true;

			if (m_spawnSettings == null)
			{
				SetupSpawnSettings();
			}

			GlobalAccessor.Game.GetPlayer(HandlePlayerChanged);

			// Post-increment across all instances spreads the update slots evenly in spawn order.
			m_updateFrame = m_uniqueCounter++ % FRAME_SPREAD;

			m_region = GetComponentInParent<Region>();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			TriggerSpawn(SpawnTrigger.OnEnable);
		}

		private void SetupSpawnSettings()
		{
			// Spawn Settings optimisation at Awake
			if (m_spawnSettings != null)
			{
				m_spawnSettings.sqrFillerRadius = m_spawnSettings.fillerRadius * m_spawnSettings.fillerRadius;
			}

			if (m_spawnSettings == null)
			{
				// A spawner without settings cannot run, so its whole game object is removed
				// immediately.
				DestroyImmediate(gameObject);
				return;
			}
		}

		private void HandlePlayerChanged(Pawn pawn)
		{
			if (pawn != null)
			{
				m_player = (PlayerPawn)pawn;
			}
			else
			{
				m_player = null;
			}
		}

		private void HandlePlayerDeath(IDestructible destructible)
		{
			m_active = false;
		}

		public override void Trigger(Collider collider, GameObject sender)
		{
			// A spawner waiting for its enabling or its dialogue is not started by trigger volumes
			// or region restarts before that.
			if (m_spawnTrigger != SpawnTrigger.OnTriggerEvent && !m_spawnTriggerReceived)
			{
				return;
			}

			// Retriggering while active does not restart the start delay.
			if (!m_active)
			{
				m_active = true;
				m_countdown = m_spawnSettings.startDelay;
			}
		}

		/// <summary>
		/// Starts the spawner when the given moment is the one it waits for; other moments are
		/// ignored.
		/// </summary>
		public void TriggerSpawn(SpawnTrigger spawnTrigger)
		{
			if (spawnTrigger == m_spawnTrigger)
			{
				m_spawnTriggerReceived = true;
				Trigger(null, gameObject);
			}
		}

		/// <summary>
		/// Fills the spawner with living enemies in case the
		/// spawner did not fill himself automatically.
		/// </summary>
		/// <returns>
		/// Returns the time before the next enemy will be spawned
		/// or would have been spawned.
		/// </returns>
		public float Fill()
		{
			// Spawns regardless of timers and resets the countdown to delayBetweenSpawns, which is
			// returned.
			Spawn(true);
			return m_countdown;
		}

		private void UpdateDistances()
		{
			if (m_spawnCount < m_spawnSettings.count && m_player != null && m_spawnSettings.isFiller)
			{
				// only update the distance if there are enemies to fill
			}
		}

		public override void DoUpdate()
		{
			bool doSpawn = m_active && m_spawnCount < m_spawnSettings.count;

			if (Time.frameCount % FRAME_SPREAD == m_updateFrame)
			{
				UpdateDistances();
			}
			
			// update timers and sense
			if (doSpawn)
			{
				// spawn the enemy if the timers allow it

				// count down
				m_countdown -= Time.deltaTime;
				if (m_countdown < 0)
				{
					Spawn();
				}
			}
			
			// change from spawning to slave state
			if (m_spawnCount >= m_spawnSettings.count)
			{
				m_active = false;
			}
		}

		private void Spawn(bool isFiller = false)
		{
			// --- spawn enemy
			SpawnInstance(isFiller ? fillerPosition : spawnPosition, m_spawnCount);
			m_spawnCount++;

			// --- reset countdown
			m_countdown = m_spawnSettings.delayBetweenSpawns;
		}

		private ISpawnable SpawnInstance(Vector3 position, int spawnIndex)
		{
			if (!Singleton<AIPool>.HasInstance)
			{
				return null;
			}

			// Taken inactive so it is set up for its profile before its first OnEnable.
			BaseObject fromPool = Singleton<AIPool>.Instance.GetFromPool(m_spawnType, position, false);
			if (fromPool == null)
			{
				return null;
			}
			fromPool.transform.rotation = cachedTransform.rotation;

			SpawnProfileEntry profileEntry = null;
			if (m_spawnProfile != null && m_spawnProfile.Length > 0)
			{
				profileEntry = m_spawnProfile[spawnIndex % m_spawnProfile.Length];
			}

			ISpawnable spawnable = fromPool.GetComponent<ISpawnable>();
			if (spawnable == null)
			{
				Debug.LogError("[" + fullName + "] " + m_spawnType + " from the pool is not spawnable.");
				Singleton<AIPool>.Instance.ReturnToPool(m_spawnType, fromPool);
				return null;
			}

			spawnable.OnCanRespawn += OnSpawnableCanRespawn;
			spawnable.OnBeforeSpawn(profileEntry);
			fromPool.gameObject.SetActive(true);
			spawnable.OnSpawn(profileEntry);
			spawnable.Affiliate(m_region);

			m_instances.Add(spawnable);
			AIStateMachineBody body = fromPool.GetComponent<AIStateMachineBody>();
			if (body != null)
			{
				m_liveSpawnables.Add(body);
			}

			ActivateVFX(position);

			if (OnSpawnedInstance != null)
			{
				OnSpawnedInstance(spawnable);
			}
			return spawnable;
		}

		private void Despawn(ISpawnable spawnable, AIPool.SpawnableType spawnableType)
		{
			spawnable.OnCanRespawn -= OnSpawnableCanRespawn;
			spawnable.OnDespawn();

			BaseObject baseObject = spawnable.GetBaseObject();
			m_instances.Remove(spawnable);
			RemoveLiveSpawnable(baseObject);

			if (Singleton<AIPool>.HasInstance)
			{
				Singleton<AIPool>.Instance.ReturnToPool(spawnableType, baseObject);
			}

			if (OnDespawnedInstance != null)
			{
				OnDespawnedInstance(spawnable);
			}
		}

		private void OnSpawnableCanRespawn(ISpawnable spawnable, AIPool.SpawnableType spawnableType)
		{
			Despawn(spawnable, spawnableType);

			if (m_respawn)
			{
				// Freeing its slot lets DoUpdate spawn a replacement once the countdown runs out.
				m_spawnCount--;
				m_active = true;
				m_countdown = m_spawnSettings.delayBetweenSpawns;
			}
			else
			{
				OnDeath();
			}
		}

		public void UnQueue(AISpawnSettings spawnSettings)
		{

		}

		internal void DeSpawn(AIPawn aIPawn)
		{
			m_spawnCount--;
		}

		public void OnDeath()
		{
			m_deadCount++;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Instances left in the world no longer report to this spawner or count as live.
			for (int i = 0; i < m_instances.Count; i++)
			{
				m_instances[i].OnCanRespawn -= OnSpawnableCanRespawn;
				RemoveLiveSpawnable(m_instances[i].GetBaseObject());
			}
			m_instances.Clear();
			// Instances already destroyed (the AI pool is cleaned on a scene change) can no longer be looked up.
			m_liveSpawnables.RemoveAll(body => body == null);
		}

		private static void RemoveLiveSpawnable(BaseObject baseObject)
		{
			AIStateMachineBody body = baseObject != null ? baseObject.GetComponent<AIStateMachineBody>() : null;
			if (body != null)
			{
				m_liveSpawnables.Remove(body);
			}
		}
	}
}
