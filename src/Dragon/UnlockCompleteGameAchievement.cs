using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Standard event that unlocks the finish the game achievement
	/// </summary>
	public class UnlockCompleteGameAchievement : TriggerEvent
	{
		public override void Trigger(Collider collider, GameObject sender)
		{
			// Fires on every trigger; repeated updates are left to the achievement manager.
			DragonGlobalAccessor.DragonGame.m_AchievementManager.AchievementUpdate(DragonAchievementType.ANewBeginning);
		}
	}
}
