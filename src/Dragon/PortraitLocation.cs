namespace Sellaren.Dragon
{
	/// <summary>
	/// Side of the dialogue box a speaker's portrait is shown on; Default leaves it to the UI.
	/// </summary>
	public enum PortraitLocation
	{
		Default,
		Left,
		Right
	}
}
