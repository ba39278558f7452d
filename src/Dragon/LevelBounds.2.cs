using System;

namespace Sellaren.Dragon
{
	/// <summary>
	/// The playable area of a level on the ground plane, shared through a LevelBoundsVariable.
	/// </summary>
	[Serializable]
	public class LevelBounds
	{
		public float xMin;
		public float xMax;
		public float zMin;
		public float zMax;
	}
}
