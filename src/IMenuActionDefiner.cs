using System;

namespace Sellaren
{
	/// <summary>
	/// A menu whose MenuActionType values stand for the values of its own action enum.
	/// </summary>
	public interface IMenuActionDefiner
	{
		Type GetActionIndexType();
	}
}
