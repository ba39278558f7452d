namespace Sellaren
{
	/// <summary>
	/// Volume channels of the audio mixer that the player can set.
	/// </summary>
	public enum VolumeTypes
	{
		Master,
		Music,
		SFX,
		VO
	}
}
