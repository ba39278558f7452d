/*
 * Holds one item's inspector-set data and exposes it read-only: its loot item key, text ids for
 * name and descriptions, sprite, resource group, three currency costs, description image and a
 * capacity limit.
 */
using UnityEngine;
using static Sellaren.Dragon.LootSystem;

namespace Sellaren.Dragon
{
	[System.Serializable]
	public class ItemLibraryEntry
	{
		[SerializeField]
		private LootItem itemType;
		[SerializeField]
		private string itemNameTID;
		[SerializeField]
		private string inventoryDescriptionTID;
		[SerializeField]
		private string shopDescriptionTID;
		[SerializeField]
		private Sprite itemSprite;
		[SerializeField]
		private ResourceGroupType resourceType;
		[SerializeField]
		private int currency1Cost;
		[SerializeField]
		private int currency2Cost;
		[SerializeField]
		private int currency3Cost;

		[SerializeField]
		private DescriptionImageType itemImageType;
		[SerializeField]
		private int itemImageValue;

		[SerializeField]
		private int maxCapacity = 3;			// 0 or less for no limit


		/// <summary>
		/// This is the key that ItemLibrary.GetItem matches against.
		/// </summary>
		public LootItem ItemType => itemType;
		public string NameTID => itemNameTID;
		public string InventoryDescriptionTID => inventoryDescriptionTID;
		public string ShopDescriptionTID => shopDescriptionTID;
		public Sprite Sprite => itemSprite;
		public ResourceGroupType ResourceType => resourceType;
		/// <summary>
		/// Builds a new three-element array on every read, in the order currency 1, 2, 3, so a
		/// caller that edits it leaves the stored costs unchanged.
		/// </summary>
		public int[] Cost => new int[] { currency1Cost, currency2Cost, currency3Cost };

		public int MaxCapacity => maxCapacity;
		public DescriptionImageType ItemImageType => itemImageType;
		public int ItemImageValue => itemImageValue;
	}
}
