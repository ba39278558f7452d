/*
 * Finds the configured entry for an item in an inspector-filled list, keyed by loot item.
 */
using System.Collections.Generic;
using UnityEngine;
using static Sellaren.Dragon.LootSystem;

namespace Sellaren.Dragon
{
	[CreateAssetMenu(menuName = "Dragon/Loot System/Item Library")]
	public class ItemLibrary : ScriptableObject
	{
		[SerializeField]
		private List<ItemLibraryEntry> m_items;

		public ItemLibraryEntry GetItem(LootItem item)
		{
			return m_items.Find(x => x.ItemType == item);
		}

		public ItemLibraryEntry GetItem(ItemType item)
		{
			// Item type 0 becomes loot item 5, and so on upward; the lookup then runs through the
			// loot-item overload.
			return GetItem((LootItem)((int)item + 5));
		}
	}
}
