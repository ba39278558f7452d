using UnityEngine;
using UnityEngine.Serialization;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Triggers an emote for a character.
    /// </summary>
    public class TriggerDialogueEmote : YieldableEvent
    {
        /// <summary>
        /// The rename attribute keeps values saved under the older field name.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("m_character")]
        private string m_participant;

        [SerializeField]
        private AIStateMachineBody.DialogEmotes m_emote;

        public override void Trigger(Collider collider, GameObject sender)
        {
            // An empty name or an unknown participant plays nothing, and the event completes at
            // once.
            if (!string.IsNullOrEmpty(m_participant))
            {
                DialogueParticipant participant =
                    DialogueCharacterLibrary.GetDialogueParticipant(m_participant);

                if (participant != null)
                {
                    // Complete goes to the participant, so how long this event yields depends on
                    // the emote finishing.
                    participant.TriggerEmote(
                        m_emote, Complete, this);
                    return;
                }
            }

            Complete(this);
        }
    }
}
