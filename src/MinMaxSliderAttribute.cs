using UnityEngine;

namespace Sellaren
{
	/// <summary>
	/// Edits a Vector2 as a range (x = min, y = max) between the given limits.
	/// </summary>
	public class MinMaxSliderAttribute : PropertyAttribute
	{
		public readonly float min;
		public readonly float max;

		public MinMaxSliderAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}
}
