using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Stores a type of surface.
	/// Really just a reference point to identify surfaces; no other information present yet.
	/// </summary>
	[CreateAssetMenu(menuName = "Dragon/Traversal/Surface Type")]
	public class SurfaceType : ScriptableObject
	{
	}
}
