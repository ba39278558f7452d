using System;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Saved progress of one achievement.
	/// </summary>
	[Serializable]
	public struct AchievementData
	{
		public int ID;
		public int CurrentValue;
		public AchievementStatus Status;

		public void Init(int id)
		{
			ID = id;
			CurrentValue = 0;
			Status = AchievementStatus.NotStarted;
		}
	}
}
