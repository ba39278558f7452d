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
			for (int i = 0; i < globalActionDefinitions.Count; i++)
			{
				if (globalActionDefinitions[i].active && DragonGlobalAccessor.DragonInputManager.WasActionPressed((int)globalActionDefinitions[i].inputActionTagIndex))
				{
					ExecuteMenuAction(globalActionDefinitions[i].menuAction);
				}
			}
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
