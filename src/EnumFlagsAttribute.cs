using UnityEngine;

namespace Sellaren
{
	/// <summary>
	/// Shows an enum field as a set of flags in the inspector.
	/// </summary>
	public class EnumFlagsAttribute : PropertyAttribute
	{
	}
}
