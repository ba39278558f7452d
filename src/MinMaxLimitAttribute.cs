using UnityEngine;

namespace Sellaren
{
	/// <summary>
	/// Limits for editing a MinMax field.
	/// </summary>
	public class MinMaxLimitAttribute : PropertyAttribute
	{
		public readonly float minLimit;
		public readonly float maxLimit;

		public MinMaxLimitAttribute(float minLimit, float maxLimit)
		{
			this.minLimit = minLimit;
			this.maxLimit = maxLimit;
		}
	}
}
