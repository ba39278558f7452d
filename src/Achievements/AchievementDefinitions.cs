using Sellaren.Dragon;

namespace Sellaren.Achievements
{
	/// <summary>
	/// How much progress each achievement needs. Counted achievements are reported once per
	/// unit of progress; the rest are unlocked by a single report.
	/// </summary>
	public static class AchievementDefinitions
	{
		public static int GetCompleteValue(DragonAchievementType achievement)
		{
			switch (achievement)
			{
				case DragonAchievementType.NoStoneLeftUnturned:
					return 10;
				default:
					return 1;
			}
		}
	}
}
