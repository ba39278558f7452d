using System;
using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Astrid's shop sells consumables for herbs. A purchase needs enough herbs and room for the
	/// item; the herbs are spent only once the item was added.
	/// </summary>
	public class AstridsShop : FrontendMenu, IMenuActionDefiner
	{
		public enum AstridsShopMenuAction
		{
			Close = 0,
			Buy,
			Next,
			Previous
		}

		[SerializeField] private ItemType[] m_itemsForSale = new ItemType[] { ItemType.SmallHeal, ItemType.MediumHeal, ItemType.BigHeal };
		[SerializeField] private PostFabricEvent m_sndHiglight;
		[SerializeField] private PostFabricEvent m_sndPurchase;
		[SerializeField] private PostFabricEvent m_sndError;
		[SerializeField] private PostFabricEvent m_sndBack;

		private int m_selectedIndex;

		private ItemType SelectedItem { get { return m_itemsForSale[m_selectedIndex]; } }

		Type IMenuActionDefiner.GetActionIndexType()
		{
			return typeof(AstridsShopMenuAction);
		}

		protected override void OnMenuOpen(bool justOpened)
		{
			// The selection goes back to the first item on each open.
			m_selectedIndex = 0;
			base.OnMenuOpen(justOpened);
		}

		protected override void ExecuteMenuAction(MenuActionType actionType)
		{
			switch ((AstridsShopMenuAction)actionType)
			{
				case AstridsShopMenuAction.Buy:
					BuySelectedItem();
					break;
				case AstridsShopMenuAction.Next:
					ChangeSelection(1);
					break;
				case AstridsShopMenuAction.Previous:
					ChangeSelection(-1);
					break;
				case AstridsShopMenuAction.Close:
					PlaySound(m_sndBack);
					CloseMenu();
					break;
			}
		}

		private void ChangeSelection(int step)
		{
			if (m_itemsForSale.Length == 0)
			{
				return;
			}

			// Wraps around at both ends.
			m_selectedIndex = (m_selectedIndex + step + m_itemsForSale.Length) % m_itemsForSale.Length;
			PlaySound(m_sndHiglight);
		}

		private bool BuySelectedItem()
		{
			if (m_itemsForSale.Length == 0)
			{
				return false;
			}

			ItemType item = SelectedItem;
			ItemLibraryEntry entry = DragonGlobalAccessor.DragonGame.ItemLibrary.GetItem(item);
			bool isOreType = entry.ResourceType == LootSystem.ResourceGroupType.OreType;
			int[] cost = entry.Cost;

			// AddItem refuses an item already at its capacity, and then nothing is spent.
			if (!DragonGlobalAccessor.PlayerProgress.CanBuyItem(cost, isOreType) || !DragonGlobalAccessor.PlayerProgress.AddItem(item, 1, true))
			{
				PlaySound(m_sndError);
				return false;
			}

			DragonGlobalAccessor.PlayerProgress.SpendResources(cost, isOreType, true);
			PlaySound(m_sndPurchase);
			return true;
		}

		private void PlaySound(PostFabricEvent sound)
		{
			if (sound != null)
			{
				sound.PlayEvent();
			}
		}
	}
}
