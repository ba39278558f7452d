/*
 * Represents one equipment entry, identified by type and index, whose equipped marker lives on a
 * linked InventorySelectedItem. Awake clears the marker, Equip sets it and reports true only when
 * the equipment is unlocked, and UnEquip clears it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sellaren.Dragon
{
	public class EquipmentDetails : LibraryItemDetailsBase
	{
		[SerializeField] private EquipmentType m_equipmentType;
		[SerializeField] private int m_equipmentIndex;

		[SerializeField] private LootSystem.LootItem m_lootItem;
		[SerializeField] private InventorySelectedItem m_selectedItem = null;

		public int EquipmentIndex
		{
			get
			{
				return m_equipmentIndex;
			}
		}

		public override bool IsEquipped
		{
			get
			{
				return m_selectedItem.IsEquipped;
			}
		}

		private void Awake()
		{
			m_selectedItem.SetEquipped(false);
		}

		public override bool Equip()
		{

			if (DragonGlobalAccessor.PlayerProgress.IsEquipmentUnlocked(m_equipmentType, m_equipmentIndex))
			{
				m_selectedItem.SetEquipped(true);
				return true;
			}
			return false;
		}

		public override void UnEquip()
		{
			m_selectedItem.SetEquipped(false);
		}

		public override ItemLibraryEntry GetItem()
		{
			// Shows the null entry while player progress is absent or the equipment is still
			// locked.
			if (DragonGlobalAccessor.PlayerProgress != null && DragonGlobalAccessor.PlayerProgress.IsEquipmentUnlocked(m_equipmentType, m_equipmentIndex))
			{
				return DragonGlobalAccessor.DragonGame.ItemLibrary.GetItem(m_lootItem);
			}
			return GetNull();
		}

		public override ItemLibraryEntry GetItem(ItemLibrary library)
		{
			// Unlike the default overload, this skips the unlock check and returns the library
			// entry.
			return library.GetItem(m_lootItem);
		}
	}
}
