using Sellaren.Achievements;
using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Records achievement progress in the player progress manager and completes an achievement
	/// once its progress reaches the complete value.
	/// </summary>
	public class AchievementManager
	{
		private bool m_initialized;

		public void Initialize()
		{
			m_initialized = true;
		}

		public int GetCompleteValue(DragonAchievementType achievement)
		{
			return AchievementDefinitions.GetCompleteValue(achievement);
		}

		/// <summary>
		/// Adds one unit of progress. Ignored before the platform is up, when no progress is
		/// loaded, or once the achievement is complete.
		/// </summary>
		public void AchievementUpdate(DragonAchievementType achievement)
		{
			PlayerProgressManager progressManager = DragonGlobalAccessor.PlayerProgressManager;
			if (!m_initialized || progressManager == null)
			{
				return;
			}

			AchievementData data = progressManager.GetAchievementData(achievement);
			if (data.Status == AchievementStatus.Complete)
			{
				return;
			}

			progressManager.AchievementAddAmount(achievement, 1);

			data = progressManager.GetAchievementData(achievement);
			if (data.CurrentValue >= GetCompleteValue(achievement))
			{
				progressManager.SetAchievementComplete(achievement);
				Debug.Log("Achievement unlocked: " + achievement);
			}
		}
	}
}
