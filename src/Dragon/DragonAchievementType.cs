namespace Sellaren.Dragon
{
	/// <summary>
	/// Values index the saved achievement records, so they run from 0 without gaps.
	/// </summary>
	public enum DragonAchievementType
	{
		ANewBeginning,
		LetsGoFly,
		HighVoltage,
		LightUp,
		Collector,
		AllTheBestToys,
		SupportFromAbove,
		MasterCrafter,
		MeetTheChimeragon,
		NoStoneLeftUnturned
	}
}
