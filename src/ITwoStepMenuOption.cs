namespace Sellaren
{
	/// <summary>
	/// An option that is first selected and then activated (slider, spinner); while active it
	/// reads the directional input itself.
	/// </summary>
	public interface ITwoStepMenuOption
	{
		void Activate();
		void Deactivate();
		bool IsActive();
		void MoveSelection();
	}
}
