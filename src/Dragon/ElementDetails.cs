/*
 * Gates each element entry on story progress by comparing a position derived from the element type
 * with the last completed objective. Below that threshold the default overload returns the base
 * null entry and the library overload returns the library's NoItem entry.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Retrives the element item from the item library based on the given dragon element type
	/// if the given element is unlocked.
	/// </summary>
	public class ElementDetails : LibraryItemDetailsBase
	{
		[SerializeField] private DragonElementType m_elementType;

		public override ItemLibraryEntry GetItem()
		{
			// Shifts the enum value by two modulo three; for example, value 1 gives (1+2)%3 = 0
			// and is available once the last completed objective, as an int, is 0 or more, while
			// value 0 gives 2.
			int index = ((int)m_elementType + 2) % 3;
			if (index <= (int)DragonGlobalAccessor.PlayerProgress.GetLastObjectiveCompleted())
			{
				return DragonGlobalAccessor.DragonGame.ItemLibrary.GetItem(ElementLootItem());
			}

			return GetNull();
		}

		public override ItemLibraryEntry GetItem(ItemLibrary library)
		{
			int index = ((int)m_elementType + 2) % 3;
			if (index <= (int)DragonGlobalAccessor.PlayerProgress.GetLastObjectiveCompleted())
			{
				return library.GetItem(ElementLootItem());
			}

			// This overload falls back to the supplied library's NoItem entry instead of GetNull.
			return library.GetItem(LootSystem.LootItem.NoItem);
		}

		/// <summary>
		/// Ice, Electricity and Fire map to their element loot items; any other value gives NoItem.
		/// </summary>
		private LootSystem.LootItem ElementLootItem()
		{
			switch (m_elementType)
			{
				case DragonElementType.Ice:
					return LootSystem.LootItem.IceElement;
				case DragonElementType.Electricity:
					return LootSystem.LootItem.ElectricElement;
				case DragonElementType.Fire:
					return LootSystem.LootItem.FireElement;
				default:
					return LootSystem.LootItem.NoItem;
			}
		}
	}
}
