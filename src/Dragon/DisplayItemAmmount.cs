/*
 * Shows a "count/capacity" label for collectable items and dims the image and label when the entry
 * is disabled.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Sellaren.Dragon
{
	public class DisplayItemAmmount : MonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI m_ammountText = null;
		[SerializeField] private GameObject m_ammountObject = null;
		[SerializeField] private ItemLibrary m_itemLibrary = null;

		[SerializeField] private Image m_image = null;
		[SerializeField] private Color m_imageEnabledColour = Color.white;
		[SerializeField] private Color m_imageDisabledColour = new Color(1, 1, 1, 0.5f);
		[SerializeField] private Color m_textDisabledColour = Color.grey;

		public void UpdateItemAmmount(LootSystem.LootItem type)
		{
			// Only loot items from DustItem to AirItem inclusive that the player has already found
			// show an amount; for anything else the amount object is hidden and the old text is
			// left in place.
			bool displayAmmount = type >= LootSystem.LootItem.DustItem && type <= LootSystem.LootItem.AirItem && DragonGlobalAccessor.PlayerProgress.IsItemFound(LootTypeToItemType(type));
			
			if (displayAmmount)
			{
				// The count comes from player progress and the capacity from the library entry's
				// MaxCapacity.
				m_ammountText.text = DragonGlobalAccessor.PlayerProgress.GetNumberOfItems(LootTypeToItemType(type)).ToString() + "/" + m_itemLibrary.GetItem(type).MaxCapacity.ToString();
			}

			m_ammountObject.SetActive(displayAmmount);
		}

		/// <summary>
		/// Relies on the loot items from DustItem onward following the ItemType order, so DustItem
		/// maps to ItemType value 0 and the next loot item to 1.
		/// </summary>
		private ItemType LootTypeToItemType(LootSystem.LootItem type)
		{
			return (ItemType)((int)type - (int)LootSystem.LootItem.DustItem);
		}

		public void SetEnabled(bool enable)
		{
			// The image is optional, but the amount text must be assigned.
			if (m_image != null)
			{
				m_image.color = enable ? m_imageEnabledColour : m_imageDisabledColour;
			}
			
			m_ammountText.color = enable ? Color.white : m_textDisabledColour;
		}
	}
}
