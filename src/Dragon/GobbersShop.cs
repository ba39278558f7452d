using System;
using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Gobber's shop front: it opens the armour crafting or the weapon upgrade menu on top of
	/// itself and closes back to the game.
	/// </summary>
	public class GobbersShop : FrontendMenu, IMenuActionDefiner
	{
		public enum GobbersShopMenuAction
		{
			Close = 0,
			Crafting,
			Upgrades
		}

		[SerializeField] private PostFabricEvent m_sndSelect;
		[SerializeField] private PostFabricEvent m_sndBack;

		Type IMenuActionDefiner.GetActionIndexType()
		{
			return typeof(GobbersShopMenuAction);
		}

		public override void DoUpdate()
		{
			base.DoUpdate();
			ExecutePressedGlobalActions();
		}

		protected override void ExecuteMenuAction(MenuActionType actionType)
		{
			switch ((GobbersShopMenuAction)actionType)
			{
				case GobbersShopMenuAction.Crafting:
					PlaySound(m_sndSelect);
					Singleton<MenuManager>.Instance.PushMenu(typeof(GobbersShopCrafting));
					break;
				case GobbersShopMenuAction.Upgrades:
					PlaySound(m_sndSelect);
					Singleton<MenuManager>.Instance.PushMenu(typeof(GobbersShopUpgrades));
					break;
				case GobbersShopMenuAction.Close:
					PlaySound(m_sndBack);
					CloseMenu();
					break;
			}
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
