/*
 * Two trigger events: one stops the running DialogueExecutor, and the other teleports a named
 * dialogue participant to a destination through the AIMovement on it or one of its children.
 */
namespace Sellaren.Dragon
{
    using UnityEngine;

    public class StopDialogueEvent : TriggerEvent
    {
        public override void Trigger(Collider collider, GameObject sender)
        {
            Singleton<DialogueExecutor>.Instance.Stop();
        }
    }

    public class TeleportCharacterEvent : TriggerEvent
    {
        [SerializeField]
        private string m_participant;

        [SerializeField]
        private Transform m_destination;

        public override void Trigger(Collider collider, GameObject sender)
        {
            DialogueParticipant participant = DialogueCharacterLibrary.GetDialogueParticipant(m_participant);
            if (participant != null)
            {
                // A participant with no AIMovement on itself or a child stays where it is.
                AIMovement movement = participant.GetComponentInChildren<AIMovement>();
                if (movement != null)
                {
                    movement.Teleport(m_destination);
                }
            }
        }
    }
}
