using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Event that tells the dragon game to show the patch target indicator, that allows
	/// the player to patch damage back to full health
	/// </summary>
	public class ShowPatchTutorialEvent : TriggerEvent
	{
		public override void Trigger(Collider collider, GameObject sender)
		{
			DragonGame dragonGame = DragonGlobalAccessor.DragonGame;
			dragonGame.ShowPatch();
			// The dragon enters dialog when the patch indicator appears, and the achievement
			// updates on every trigger.
			dragonGame.GetExplorationPlayerOfType(ExplorationCharacterType.Dragon).EnterDialog();
			
			DragonGlobalAccessor.DragonGame.m_AchievementManager.AchievementUpdate(DragonAchievementType.MeetTheChimeragon);
		}
	}
}
