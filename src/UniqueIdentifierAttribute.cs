using UnityEngine;

namespace Sellaren
{
	/// <summary>
	/// Marks a serialized field; it carries no data of its own.
	/// </summary>
	public class UniqueIdentifierAttribute : PropertyAttribute
	{
		public UniqueIdentifierAttribute()
		{
		}
	}
}
