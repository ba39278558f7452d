/*
 * An interactable that only the human exploration character can use. Interacting triggers the
 * configured dialogue event, passing the current exploration player's capsule collider and this
 * object. GetInteractionDirection returns the vector from the player to this object, not
 * normalized.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class TriggerShopIcon : MonoBehaviour, IInteractable
	{
		[SerializeField]
		private InputActionTagIndex m_openShopButton;

        [SerializeField] private Transform m_charicterTransform;

        [SerializeField]
        protected TriggerDialogueEvent m_dialougeEvent;

        protected virtual void TriggerDialogue()
        {
            GameObject player = DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayer().gameObject;
            m_dialougeEvent.Trigger(player.GetComponent<CapsuleCollider>(), gameObject);
        }

        #region IInteractable

        public bool CanInteractWith(ExplorationCharacterType playerType)
        {
            return playerType == ExplorationCharacterType.Human;
        }

        public void OnInteract(ExplorationCharacterType playerType)
        {
            TriggerDialogue();
        }

        public Vector3 GetInteractionDirection(Transform playerTransform)
        {
            return this.transform.position - playerTransform.position;
        }
        #endregion
    }
}
