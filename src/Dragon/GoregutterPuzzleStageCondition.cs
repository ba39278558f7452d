/*
 * Passes only while the linked puzzle controller's current stage equals the configured stage
 * number.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class GoregutterPuzzleStageCondition : EventCondition
    {
        [SerializeField]
        GoregutterPuzzleController m_controller;
        [SerializeField]
        private int m_stage;

        public override bool Query()
        {
            return m_stage == m_controller.CurrentStage;
        }

    }
}
