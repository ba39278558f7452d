/*
 * Serializable pair of floats; the constructor stores min and max without ordering them.
 */
using System;

namespace Sellaren
{
	[Serializable]
	public class MinMax
	{
		public float min;
		public float max;

		public MinMax(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}
}
