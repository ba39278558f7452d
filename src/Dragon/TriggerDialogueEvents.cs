/*
 * Dialogue-related trigger events that act on characters found by name through
 * DialogueCharacterLibrary. They destroy a character, spawn VFX on it, move it, and turn it toward
 * a point or another character. Two others open a shop menu and record dialogues as seen. The
 * destination and look-at events are YieldableEvents that report completion through
 * Complete(this). Moves and look-ats hand Complete over as a callback so completion follows the
 * character. Paths with a missing name, target or participant call Complete right away.
 */
namespace Sellaren.Dragon
{
    using UnityEngine;
    using UnityEngine.Serialization;

    public class DestroyCharacterEvent : TriggerEvent
    {
        [SerializeField]
        private string m_participant;

        public override void Trigger(Collider collider, GameObject sender)
        {
            DialogueParticipant participant = DialogueCharacterLibrary.GetDialogueParticipant(m_participant);
            if (participant != null)
            {
                // Destroys the participant's whole GameObject; a name that resolves to nothing
                // leaves everything as it is.
                Destroy(participant.gameObject);
            }
        }
    }

    public class SpawnVfxOnCharacterEvent : SpawnVfxEvent
    {
        [SerializeField]
        private string m_participant;

        public override void Trigger(Collider collider, GameObject sender)
        {
            DialogueParticipant participant = DialogueCharacterLibrary.GetDialogueParticipant(m_participant);
            if (participant != null)
            {
                // Spawns at the participant's transform rather than at the trigger's.
                Spawn(participant.transform);
            }
        }
    }

    public class DisplayMenu : YieldableEvent
    {
        private enum MenuType
        {
            Astrids_Shop,
            Gobbers_Shop
        }

        [SerializeField]
        private MenuType m_menuToShow;

        public override void Trigger(Collider collider, GameObject sender)
        {
            // The enum is mapped to a menu class, and MenuManager pushes the menu by that type.
            Singleton<MenuManager>.Instance.PushMenu(GetMenuType(m_menuToShow));
        }

        private System.Type GetMenuType(MenuType type)
        {
            switch (type)
            {
                case MenuType.Astrids_Shop: return typeof(AstridsShop);
                case MenuType.Gobbers_Shop: return typeof(GobbersShop);
            }

            // Reached only by a value outside the two defined ones, which yields null.
            return null;
        }
    }

    public class SaveDialoguesEvent : TriggerEvent
    {
        [SerializeField]
        private System.Collections.Generic.List<TriggerDialogueEvent> m_dialoguesToSave;

        public override void Trigger(Collider collider, GameObject sender)
        {
            for (int i = 0; i < m_dialoguesToSave.Count; ++i)
            {
                // Dialogues flagged for auto save are skipped with an error, as the message says
                // they are already saved. Others are recorded as seen by their dialogue ID.
                if (!m_dialoguesToSave[i].IsAutoSaveDialogue())
                {
                    DragonGlobalAccessor.PlayerProgress.SaveDialogueSeen(m_dialoguesToSave[i].GetDialogueID());
                }
                else
                {
                    Debug.LogError("SaveDialoguesEvent trying to save a dialogue trigger event that is marked for Auto Save! so it will have already be saved");
                }
            }
        }
    }


    public class SetCharacterDestinationEvent : YieldableEvent
    {
        /// <summary>
        /// Loads values serialized under the name m_character into this field.
        /// </summary>
        [FormerlySerializedAs("m_character")]
        [SerializeField]
        protected string m_participant;

        [SerializeField]
        protected Transform m_destination;

        public override void Trigger(Collider collider, GameObject sender)
        {
            if (!string.IsNullOrEmpty(m_participant) && m_destination != null)
            {
                DialogueParticipant characterTrans = DialogueCharacterLibrary.GetDialogueParticipant(m_participant);
                if (characterTrans != null)
                {
                    // Complete is handed over as the callback, with this as its argument. The
                    // early return keeps the immediate Complete below from also firing.
                    characterTrans.MoveCharacterToDestination(m_destination, Complete, this);
                    return;
                }
            }

            // An empty name, no destination or an unknown participant completes at once.
            Complete(this);
        }
    }

    public class SetCharacterLookAtEvent : YieldableEvent
    {
        [FormerlySerializedAs("m_character")]
        [SerializeField]
        private string m_participant;

        [SerializeField]
        private Transform m_lookAtPoint;

        private Player m_player;
        private PlayerMovement m_playerMovement;

        public override void Trigger(Collider collider, GameObject sender)
        {
            if (!string.IsNullOrEmpty(m_participant) && m_lookAtPoint != null)
            {
                DialogueParticipant character = DialogueCharacterLibrary.GetDialogueParticipant(m_participant);
                if (character != null)
                {
                    // Completion waits for the look-at to finish; the return skips the immediate
                    // Complete below.
                    character.LookAt(m_lookAtPoint, Complete, this);
                    return;
                }
            }

            Complete(this);
        }
    }

    public class SetCharacterWatchEvent : TriggerEvent
    {
        [SerializeField]
        private string m_participant;

        [SerializeField]
        private string m_target;

        [SerializeField]
        private bool m_watch;

        public override void Trigger(Collider collider, GameObject sender)
        {
            DialogueParticipant participant = DialogueCharacterLibrary.GetDialogueParticipant(m_participant);
            // Both names are looked up even when m_watch is off and the target goes unused.
            DialogueParticipant target = DialogueCharacterLibrary.GetDialogueParticipant(m_target);
            if (participant != null)
            {
                if (m_watch)
                {
                    if (target != null)
                    {
                        // Watching needs both characters; if the target is missing, nothing
                        // changes.
                        participant.LookAt(target.transform);
                    }
                }
                else
                {
                    // With m_watch off, the participant stops looking regardless of m_target.
                    participant.StopLookAt();
                }
            }
        }
    }

    public class SetSkyPlayerStartAndDestinationEvent : SetCharacterDestinationEvent
    {
        [SerializeField]
        private Transform m_startingPoint;

        [SerializeField]
        private bool m_isMoving = true;

        public override void Trigger(Collider collider, GameObject sender)
        {
            if (!string.IsNullOrEmpty(m_participant) && m_destination != null)
            {
                DialogueParticipant character = DialogueCharacterLibrary.GetDialogueParticipant(m_participant);
                if (character != null)
                {
                    // Passes both points and m_isMoving to the participant; unlike the base class,
                    // it gives no completion callback.
                    character.MoveSkyDialoguePlayerFromStartPointToDestination(m_startingPoint, m_destination, m_isMoving);
                }
            }

            // Completes immediately after starting the move, whether or not the character was
            // found.
            Complete(this);
        }
    }
}
