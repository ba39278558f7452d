namespace Sellaren
{
	/// <summary>
	/// Index of a menu action. Each menu reads the value as its own action enum (see
	/// IMenuActionDefiner), so only the order of the values matters.
	/// </summary>
	public enum MenuActionType
	{
		Action0 = 0,
		Action1,
		Action2,
		Action3,
		Action4,
		Action5,
		Action6,
		Action7
	}
}
