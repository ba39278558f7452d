/*
 * Lets the active exploration player interact with objects. Each frame, when interact is pressed
 * and this player's character type is the current one, it casts a ray forward from one unit above
 * the object. It then triggers the first IInteractable hit that accepts this character type.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
  public class PlayerInteractionHandler : MonoBehaviour
  {
    [SerializeField]
    LayerMask m_interactionMask;

    [SerializeField]
    float m_interactionDistance = 4f;

    Player m_player;
    DragonInputManager m_inputManager;

    void Start()
    {
      m_inputManager = DragonGlobalAccessor.DragonInputManager;
      m_player = GetComponent<Player>();
    }

    void Update()
    {
      if (m_inputManager.interactWasPressed
        && DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayerType() == m_player.CharacterType)
      {
        CheckForInteractables();
      }
    }

    void CheckForInteractables()
    {
      var r = new Ray(transform.position + Vector3.up, transform.forward);
      RaycastHit hit;
      // Only the nearest collider on the mask within m_interactionDistance is considered, so an
      // interactable behind another collider is not reached.
      if (Physics.Raycast(r, out hit, m_interactionDistance, m_interactionMask))
      {
        var interactable = hit.collider.GetComponent<IInteractable>();
        if (interactable != null && interactable.CanInteractWith(m_player.CharacterType))
        {
          interactable.OnInteract(m_player.CharacterType);
        }
      }
    }
  }
}
