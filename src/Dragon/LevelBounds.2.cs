using System;

namespace Sellaren.Dragon
{
	/// <summary>
	/// The playable area of a level on the ground plane, shared through a LevelBoundsVariable.
	/// </summary>
	[Serializable]
	public class LevelBounds
	{
	}
}
