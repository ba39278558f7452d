using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// One area of a scene under the RegionManager. It hands itself to the link anchors and trap
	/// spawners inside it, shows its content while active, plays its music and raises the boss
	/// region events when it becomes or stops being the active region.
	/// </summary>
	public class Region : BaseObject
	{
		[SerializeField] private bool m_isBossRegion;
		[SerializeField] private MusicEventTrigger m_music;
		/// <summary>
		/// The objects shown only while the region is active. When empty, every child of the
		/// region is used.
		/// </summary>
		[SerializeField] private GameObject[] m_content;

		private List<AISpawner> m_spawners = new List<AISpawner>();
		private RegionManager m_manager;
		private bool m_isActive = true;

		/// <summary>
		/// Called once by the RegionManager when it collects its regions.
		/// </summary>
		public void InitializeRegion()
		{
			TriggerRegionLinkEvent[] anchors = GetComponentsInChildren<TriggerRegionLinkEvent>(true);
			for (int i = 0; i < anchors.Length; i++)
			{
				anchors[i].RegisterRegion(this);
			}

			TrapSpawner[] trapSpawners = GetComponentsInChildren<TrapSpawner>(true);
			for (int i = 0; i < trapSpawners.Length; i++)
			{
				trapSpawners[i].Affiliate(this);
			}

			m_spawners = new List<AISpawner>(GetComponentsInChildren<AISpawner>(true));

			if (m_manager == null && RegionManager.Instanced)
			{
				m_manager = RegionManager.Instance;
				m_manager.OnRegionActivated += OnRegionActivated;
				m_manager.OnRegionDeactivated += OnRegionDeactivated;
			}
		}

		public bool IsBossRegion()
		{
			return m_isBossRegion;
		}

		public void PlayMusic()
		{
			if (m_music != null)
			{
				m_music.Trigger(null, gameObject);
			}
		}

		/// <summary>
		/// Clears the spawn and death counts of every spawner in the region and starts them again,
		/// as after a game over.
		/// </summary>
		public void RestartSpawners()
		{
			for (int i = 0; i < m_spawners.Count; i++)
			{
				if (m_spawners[i] != null)
				{
					m_spawners[i].ResetSpawnCount();
					m_spawners[i].Trigger(null, gameObject);
				}
			}
		}

		/// <summary>
		/// Shows or hides the region's content. The region object itself stays active so it keeps
		/// hearing the manager's events.
		/// </summary>
		public void SetActive(bool active)
		{
			m_isActive = active;

			if (m_content != null && m_content.Length > 0)
			{
				for (int i = 0; i < m_content.Length; i++)
				{
					if (m_content[i] != null)
					{
						m_content[i].SetActive(active);
					}
				}
			}
			else
			{
				for (int i = 0; i < transform.childCount; i++)
				{
					transform.GetChild(i).gameObject.SetActive(active);
				}
			}
		}

		private void OnRegionActivated(Region region)
		{
			if (region == this)
			{
				if (!m_isActive)
				{
					SetActive(true);
				}

				PlayMusic();

				// Entering a region records it visited, which unlocks it and its checkpoints on the map.
				if (DragonGlobalAccessor.PlayerProgress != null)
				{
					DragonGlobalAccessor.PlayerProgress.SetRegionVisited(new MapRegionStorage { regionName = name, scene = SceneLoader.GetSceneFromSceneName(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name) });
				}

				if (m_isBossRegion)
				{
					RegionEvents.EnterBossRegion();
				}
			}
		}

		private void OnRegionDeactivated(Region region)
		{
			if (region == this && m_isBossRegion)
			{
				RegionEvents.ExitBossRegion();
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (m_manager != null)
			{
				m_manager.OnRegionActivated -= OnRegionActivated;
				m_manager.OnRegionDeactivated -= OnRegionDeactivated;
				m_manager = null;
			}
		}
	}
}
