/*
 * When triggered, ignores the collider and sender and breaks the block pair of the controller's
 * current stage.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class TriggerGoregutterBreakBlocksEvent : TriggerEvent
    {
        [SerializeField]
        private GoregutterPuzzleController m_controller;

        public override void Trigger(Collider collider, GameObject sender)
        {
            m_controller.SmashExistingBlocks();
        }
    }
}
