using System;
using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Astrid's shop front, opened from her dialogue; it closes back to the game.
	/// </summary>
	public class AstridsShop : FrontendMenu, IMenuActionDefiner
	{
		public enum AstridsShopMenuAction
		{
			Close = 0
		}

		[SerializeField] private PostFabricEvent m_sndBack;

		Type IMenuActionDefiner.GetActionIndexType()
		{
			return typeof(AstridsShopMenuAction);
		}

		public override void DoUpdate()
		{
			base.DoUpdate();
			ExecutePressedGlobalActions();
		}

		protected override void ExecuteMenuAction(MenuActionType actionType)
		{
			if ((AstridsShopMenuAction)actionType == AstridsShopMenuAction.Close)
			{
				if (m_sndBack != null)
				{
					m_sndBack.PlayEvent();
				}
				CloseMenu();
			}
		}
	}
}
