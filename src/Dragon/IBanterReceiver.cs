namespace Sellaren.Dragon
{
	/// <summary>
	/// A character that plays the actions of a banter sequence.
	/// </summary>
	public interface IBanterReceiver
	{
		void PerformAction(string actionID);
	}
}
