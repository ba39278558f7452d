using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Extended trigger for handling region transition events.
    /// </summary>
    public class RegionTransitionEventTrigger : EventTrigger
    {
        private DragonGame m_game;

        [SerializeField]
        private BoxCollider m_blockingVolume;

        protected override void Awake()
        {
            base.Awake();

            // Cache it here since this object is not present in the transitionable underworld scene
            // and we need to disable the block volume since some transition events are not triggered
            m_game = DragonGlobalAccessor.DragonGame;

            if (m_blockingVolume != null)
            {
                m_blockingVolume.enabled = false;
            }
        }

        protected override void OnTriggerEnter(Collider collider)
        {
            if (m_blockingVolume != null)
            {
                // Throws if either exploration player is missing; a knocked-out human or dragon
                // blocks the transition and enables the volume.
                if (m_game.GetExplorationPlayerOfType(ExplorationCharacterType.Human).IsKnockedOut ||
                    m_game.GetExplorationPlayerOfType(ExplorationCharacterType.Dragon).IsKnockedOut)
                {
                    DragonGlobalAccessor.DragonGameUIManager.ShowCantTransitionDialog();
                    m_blockingVolume.enabled = true;
                    return;
                }
                else
                {
                    // Cleared again once both players are up, so a later entry is not held back.
                    m_blockingVolume.enabled = false;
                }
            }

            base.OnTriggerEnter(collider);
        }

        // HACK: to trigger when the dragon comes out of rooar
        private void OnTriggerStay(Collider collider)
        {
            Player player = collider.GetComponent<Player>();

            if (player != null && player.IsPlayerControlled)
            {
                // Re-running the enter logic every physics step lets a player already inside
                // trigger once able to, for example after leaving rooar.
                OnTriggerEnter(collider);
            }
        }

        protected override void OnTriggerExit(Collider collider)
        {
            DragonGlobalAccessor.DragonGameUIManager.HideCantTransitionDialog();
            base.OnTriggerExit(collider);
        }
    }
}
