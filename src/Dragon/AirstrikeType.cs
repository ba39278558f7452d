namespace Sellaren.Dragon
{
	/// <summary>
	/// The dragons that can be called in as an airstrike. The first five index the unlocked
	/// airstrikes; None is never used as an index.
	/// </summary>
	public enum AirstrikeType
	{
		None = -1,
		Hotburple,
		DeadlyNadder,
		Stormcutter,
		Skrill,
		Hobgobbler,
		Goregutter
	}
}
