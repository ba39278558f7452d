/*
 * Shows the player's current amount of one serialized resource as text, and maps that resource to
 * its loot item for item-library lookups. SetSprite writes the count, and it is rewritten on every
 * resources-changed event, which Start subscribes to and OnDestroy releases.
 */
using UnityEngine;
using TMPro;
using static Sellaren.Dragon.LootSystem;

namespace Sellaren.Dragon
{
	public class CurrencyDetails : LibraryItemDetailsBase
	{
		[SerializeField] private LootSystem.ResourceType m_resource;
		[SerializeField] private TextMeshProUGUI m_currencyText = null;

		private void Start()
		{
			// Removing before adding keeps a single registration.
			DragonGlobalAccessor.PlayerProgress.OnResourcesChanged -= UpdateResources;
			DragonGlobalAccessor.PlayerProgress.OnResourcesChanged += UpdateResources;
		}

		public override void SetSprite()
		{
			m_currencyText.text = DragonGlobalAccessor.PlayerProgress.GetResource(m_resource).ToString();
		}

		/// <summary>
		/// Whichever resource changed, the text is always reread from the serialized resource.
		/// </summary>
		private void UpdateResources(LootSystem.ResourceType type, int resourceTotal, int resourceChange)
		{
			m_currencyText.text = DragonGlobalAccessor.PlayerProgress.GetResource(m_resource).ToString();
		}

		public override ItemLibraryEntry GetItem()
		{
			return DragonGlobalAccessor.DragonGame.ItemLibrary.GetItem(ResourceTypeToLootItem(m_resource));
		}

		public override ItemLibraryEntry GetItem(ItemLibrary library)
		{
			return library.GetItem(ResourceTypeToLootItem(m_resource));
		}

		/// <summary>
		/// Only the three ores and three herbs have a matching loot item; any other resource type
		/// yields NoItem, and both GetItem overloads then look up NoItem.
		/// </summary>
		public LootItem ResourceTypeToLootItem(ResourceType type)
		{
			switch (type)
			{
				//Ores
				case ResourceType.Ore1:
					return LootItem.Ore1;

				case ResourceType.Ore2:
					return LootItem.Ore2;

				case ResourceType.Ore3:
					return LootItem.Ore3;

				//Herbs
				case ResourceType.Herb1:
					return LootItem.Herb1;

				case ResourceType.Herb2:
					return LootItem.Herb2;

				case ResourceType.Herb3:
					return LootItem.Herb3;
			}
			return LootItem.NoItem;
		}

		private void OnDestroy()
		{
			if (DragonGlobalAccessor.PlayerProgress != null)
			{
				DragonGlobalAccessor.PlayerProgress.OnResourcesChanged -= UpdateResources;
			}
		}
	}
}
