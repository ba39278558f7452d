using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// A collider the sky player ran into and the point it was touched at.
	/// </summary>
	public struct SkyColliderInfo
	{
		public Collider collider;
		public Vector3 collisionPoint;
	}
}
