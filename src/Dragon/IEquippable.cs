using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Something an equipment slot can show: either a mesh and material for a skinned slot, or a
	/// transform to attach.
	/// </summary>
	public interface IEquippable
	{
		Transform GetTransform();
		Mesh GetMesh();
		Material GetMaterial();
	}
}
