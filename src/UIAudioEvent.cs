namespace Sellaren
{
	/// <summary>
	/// UI sounds. The order matches the event list of UIAudioEventMapping, which is indexed by
	/// these values; None is never posted.
	/// </summary>
	public enum UIAudioEvent
	{
		None = 0,
		Highlight,
		Navigate,
		Confirm,
		Back,
		Error,
		PageSwitch
	}
}
