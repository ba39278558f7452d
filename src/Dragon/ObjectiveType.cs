namespace Sellaren.Dragon
{
	/// <summary>
	/// Which objective icon the HUD shows for the current scene.
	/// </summary>
	public enum ObjectiveType
	{
		Exploration,
		Boss,
		Skyhub
	}
}
