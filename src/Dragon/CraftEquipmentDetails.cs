/*
 * Shows a craftable equipment item's cost in up to three currency slots, colours each slot by
 * whether the player holds enough, and greys the item image when any cost is out of reach. The
 * cost display is refreshed when SetSprite runs and again on every resources-changed event from
 * player progress, which Start subscribes to and OnDestroy releases. The item is looked up in the
 * item library by the serialized loot item, while the unlock marker uses the equipment type and
 * index.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Sellaren.Dragon.LootSystem;

namespace Sellaren.Dragon
{
	public class CraftEquipmentDetails : LibraryItemDetailsBase
	{
		[SerializeField] private EquipmentType m_equipmentType;
		[SerializeField] private int m_equipmentIndex;

		[SerializeField] private LootItem m_lootItem;

		[SerializeField] private Image[] m_currencyImages = null;
		[SerializeField] private TextMeshProUGUI[] m_currencyTexts = null;

		[SerializeField] private Color m_enoughResourcesColour;
		[SerializeField] private Color m_notEnoughResourcesColour;

		[SerializeField] private GameObject m_isUnlockedIcon = null;

		/// <summary>
		/// Written only through GreyoutIconColour; until then it holds the default Color struct
		/// value.
		/// </summary>
		private Color m_greyoutIconColour;

		public Color GreyoutIconColour
		{
			set
			{
				m_greyoutIconColour = value;
			}
		}

		private void Start()
		{
			// Removing before adding keeps the handler registered only once, even if this runs
			// again.
			DragonGlobalAccessor.PlayerProgress.OnResourcesChanged -= OnResourcesUpdated;
			DragonGlobalAccessor.PlayerProgress.OnResourcesChanged += OnResourcesUpdated;
		}

		public override void SetSprite()
		{
			base.SetSprite();
			UpdateResources();
		}

		/// <summary>
		/// Checks only the first three slots, so both arrays need at least three entries; for
		/// example, costs {5,0,2} against resources {5,9,1} fail at slot 2 because 2 &gt; 1.
		/// </summary>
		private bool CanPurchace(int[] itemCosts, int[] resources)
		{
			for (int i = 0; i < 3; i++)
			{
				if (itemCosts[i] > resources[i])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The event arguments are ignored, so a change to any resource triggers a full refresh.
		/// </summary>
		private void OnResourcesUpdated(LootSystem.ResourceType type, int resourceTotal, int resourceChange)
		{
			UpdateResources();
		}

		private void UpdateResources()
		{
			// Cost slots line up index by index with the resources returned for the item's
			// ResourceType group.
			int[] itemCosts = GetItem().Cost;
			int[] resources = DragonGlobalAccessor.PlayerProgress.GetResourcesInGroup(GetItem().ResourceType);
			bool isUnlocked = DragonGlobalAccessor.PlayerProgress.IsEquipmentUnlocked(m_equipmentType, m_equipmentIndex);

			for (int i = 0; i < 3; i++)
			{
				// A zero cost hides its slot, so an item that needs one resource shows a single
				// icon.
				if (itemCosts[i] == 0)
				{
					m_currencyImages[i].gameObject.SetActive(false);
				}
				else
				{
					m_currencyImages[i].gameObject.SetActive(true);
					m_currencyTexts[i].text = itemCosts[i].ToString();
					m_currencyImages[i].color = resources[i] >= itemCosts[i] ? m_enoughResourcesColour : m_notEnoughResourcesColour;
				}
			}

			m_isUnlockedIcon.SetActive(isUnlocked);
			// m_image is inherited from the base class; white leaves the sprite in its own
			// colours.
			m_image.color = CanPurchace(itemCosts, resources) ? Color.white : m_greyoutIconColour;
		}

		public override ItemLibraryEntry GetItem()
		{
			return DragonGlobalAccessor.DragonGame.ItemLibrary.GetItem(m_lootItem);
		}

		public override ItemLibraryEntry GetItem(ItemLibrary library)
		{
			return library.GetItem(m_lootItem);
		}

		public EquipmentType GetEquipmentType()
		{
			return m_equipmentType;
		}

		public int GetEquipmentIndex()
		{
			return m_equipmentIndex;
		}

		private void OnDestroy()
		{
			// PlayerProgress may already be null during teardown, hence the check.
			if (DragonGlobalAccessor.PlayerProgress != null)
			{
				DragonGlobalAccessor.PlayerProgress.OnResourcesChanged -= OnResourcesUpdated;
			}
		}
	}
}
