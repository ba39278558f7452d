/*
 * Chooses between two dialogue triggers when triggered. If player progress shows the prerequisite
 * dialogue as seen, the conditional trigger is enabled and fired; otherwise the prerequisite one
 * is, and either way the other trigger's object is deactivated. With no player progress available,
 * the prerequisite dialogue is chosen.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class ConditionalDialogueEnabler : EventTriggerBase
	{
        [SerializeField] private TriggerDialogueEvent m_prerequisiteDialogueTrigger;
        [SerializeField] private TriggerDialogueEvent m_conditionalDialogueTrigger;

        protected override void Awake()
        {
            base.Awake();

            SetTriggerCount(1);
        }

        public override void Trigger(Collider collider, GameObject sender)
        {
            if (CanTrigger(collider) && m_prerequisiteDialogueTrigger != null && m_conditionalDialogueTrigger != null)
            {
                SetTriggerCount(0);

                string prerequisiteDialogueID = m_prerequisiteDialogueTrigger.GetDialogueID();

                TriggerDialogueEvent conditionalDialogueTrigger = null;
                TriggerDialogueEvent failedConditionDialogueTrigger = null;

                if (DragonGlobalAccessor.PlayerProgress != null && DragonGlobalAccessor.PlayerProgress.HaveSeenDialogue(prerequisiteDialogueID))
                {
                    conditionalDialogueTrigger = m_conditionalDialogueTrigger;
                    failedConditionDialogueTrigger = m_prerequisiteDialogueTrigger;
                }
                else
                {
                    conditionalDialogueTrigger = m_prerequisiteDialogueTrigger;
                    failedConditionDialogueTrigger = m_conditionalDialogueTrigger;
                }

                // The trigger that was not chosen is deactivated before the chosen one is
                // activated and fired, so only the chosen dialogue's object is left active.
                failedConditionDialogueTrigger.gameObject.SetActive(false);
                conditionalDialogueTrigger.gameObject.SetActive(true);

                conditionalDialogueTrigger.Trigger(collider, sender);
            }
        }
    }
}
