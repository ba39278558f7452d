using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Surface simply stores a surface type.
	/// </summary>
	public class Surface : MonoBehaviour
	{
		[SerializeField]
		private SurfaceType m_surfaceType;

		/// <summary>
		/// The surface type asset is used as an identity to compare against, since it has no data
		/// of its own.
		/// </summary>
		public SurfaceType SurfaceType => m_surfaceType;
	}
}
