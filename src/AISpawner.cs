using UnityEngine;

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
		[SerializeField]
		private AISpawnSettings m_spawnSettings;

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
			// Retriggering while active does not restart the start delay.
			if (!m_active)
			{
				m_active = true;
				m_countdown = m_spawnSettings.startDelay;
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
			if (doSpawn && m_player != null)
			{
				// spawn the enemy if the timers allow it

				// count down
				m_countdown -= Time.deltaTime;
				if (m_countdown < 0)
				{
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
			m_spawnCount++;

			// --- reset countdown
			m_countdown = m_spawnSettings.delayBetweenSpawns;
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
		}
	}
}
