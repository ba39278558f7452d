namespace Sellaren.Dragon
{
	/// <summary>
	/// Boss dragons the player can set free; PlayerProgress saves the ones already freed.
	/// </summary>
	public enum FreedDragons
	{
		Hotburple,
		Stormcutter,
		CrimsonGoregutter
	}
}
