using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Something an exploration character can use with the interact button when standing in front
	/// of it.
	/// </summary>
	public interface IInteractable
	{
		bool CanInteractWith(ExplorationCharacterType playerType);
		void OnInteract(ExplorationCharacterType playerType);
		Vector3 GetInteractionDirection(Transform playerTransform);
	}
}
