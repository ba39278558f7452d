using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Sellaren.Dragon
{
	/// <summary>
	/// A chest the player opens with the interact button. Interacting starts the player's opening
	/// animation, and the animation opens the chest through Hurt, which awards the loot once and
	/// saves the chest as opened.
	/// </summary>
	public class LootChest : MonoBehaviour, IInteractable
	{
		[SerializeField] private string m_chestID;
		[SerializeField] private bool m_countForAchievement = true;
		[SerializeField] private bool m_countForMaps = true;
		[SerializeField] private LootPackage m_loot;
		[SerializeField] private CinemachineVirtualCamera m_lootCamera;
		[SerializeField] private GameObject m_closedState;
		[SerializeField] private GameObject m_openedState;

		private readonly int m_animOpenID = Animator.StringToHash("Open");
		private Animator m_animator;
		private bool m_opened;

		public LootSystem.PickupType LootType
		{
			get { return m_loot != null ? m_loot.PickupType : LootSystem.PickupType.Normal; }
		}

		public bool IsOpened { get { return m_opened; } }

		private void Awake()
		{
			m_animator = GetComponentInChildren<Animator>();
		}

		private void Start()
		{
			// A chest opened in an earlier session starts open and gives nothing.
			if (DragonGlobalAccessor.PlayerProgress != null && DragonGlobalAccessor.PlayerProgress.CheckChestOpened(GetStorage()))
			{
				m_opened = true;
				ShowState();
			}
		}

		public bool CanInteractWith(ExplorationCharacterType playerType)
		{
			return !m_opened;
		}

		public void OnInteract(ExplorationCharacterType playerType)
		{
			Player player = DragonGlobalAccessor.DragonGame.GetExplorationPlayerOfType(playerType);
			if (player != null)
			{
				player.OpenChest(this);
			}
		}

		public Vector3 GetInteractionDirection(Transform playerTransform)
		{
			return transform.position - playerTransform.position;
		}

		/// <summary>
		/// Any hurt opens a closed chest; the amount does not matter.
		/// </summary>
		public void Hurt(float damage, DamageInfo damageInfo)
		{
			if (m_opened)
			{
				return;
			}

			m_opened = true;
			ShowState();

			if (m_animator != null)
			{
				m_animator.SetTrigger(m_animOpenID);
			}

			if (m_loot != null)
			{
				LootSystem lootSystem = Singleton<LootSystem>.Instance;
				lootSystem.AssignLootCamera(m_loot, m_lootCamera);
				lootSystem.ProcessLootSequence(m_loot, transform);
			}

			DragonGlobalAccessor.PlayerProgress.SetChestOpened(GetStorage());
		}

		private void ShowState()
		{
			if (m_closedState != null)
			{
				m_closedState.SetActive(!m_opened);
			}

			if (m_openedState != null)
			{
				m_openedState.SetActive(m_opened);
			}
		}

		private ChestStorage GetStorage()
		{
			ChestStorage storage = new ChestStorage();
			storage.ID = string.IsNullOrEmpty(m_chestID) ? gameObject.name : m_chestID;
			storage.scene = SceneLoader.GetSceneFromSceneName(SceneManager.GetActiveScene().name);
			storage.CountForAchievement = m_countForAchievement;
			storage.CountForMaps = m_countForMaps;
			return storage;
		}
	}
}
